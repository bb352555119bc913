/*
 * Popup page for a calculator bound to the OperationViewModel it is given; clicking the result
 * button sends the view model's non-empty ResultString through MessagingCenter and then closes the
 * popup, with or without a result.
 */
using Rg.Plugins.Popup.Pages;
using SmartAccount._Calc;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Calc : PopupPage
    {
        public Calc(OperationViewModel viewModel)
        {
            InitializeComponent();
            this.BindingContext = viewModel;
        }

        private async void GetResult_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The cast relies on the constructor having set this view model as the
                // BindingContext.
                OperationViewModel viewModel = (OperationViewModel)this.BindingContext;
                if (!string.IsNullOrEmpty(viewModel.ResultString))
                {
                    // The string is sent as the sender, so subscribers must subscribe with type
                    // string and the message name "_ResultString".
                    MessagingCenter.Send<string>(viewModel.ResultString, "_ResultString");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
                else
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
            }
            catch { }
        }
    }
}
