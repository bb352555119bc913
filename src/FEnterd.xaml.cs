/*
 * Runs a Xamarin.Forms page for adding, editing and deleting FTxtEnterd records. It binds to a
 * single FEviewModel whose FItem, Edit and IsOk are shared by every handler. Picking a list row
 * loads that record into FItem, clears Edit and enables the Delete and X toolbar items. Typing
 * updates IsOk, the menu state and a character counter. Saving inserts FItem after a
 * duplicate-name check when Edit is true, or updates it otherwise. Every finishing path sets
 * IsRefreshing.
 */
using SmartAccount.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FEnterd : ContentPage
    {
        FEviewModel FEviewModel = null;
        /// <summary>
        /// Holds the one highlighted cell so the next tap can clear its background.
        /// </summary>
        ViewCell lastCell;
        ToolbarItem Del;
        ToolbarItem exit;
        public FEnterd()
        {
            InitializeComponent();

           
            BindingContext = FEviewModel = new FEviewModel();
           
            // The menu starts in the view model's initial IsOk state until the first text change
            // recomputes it.
            menu.IsEnabled = FEviewModel.IsOk;
            // Builds the toolbar after BindingContext is set, because the commands read
            // FEviewModel.FItem.
            Menu();
        }
        private void ViewCell_Tapped(object sender, EventArgs e)

        {
            if (lastCell != null)
                lastCell.View.BackgroundColor = Color.Transparent;
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                viewCell.View.BackgroundColor = Color.White;
                lastCell = viewCell;
            }
        }
        /// <summary>
        /// Both toolbar items start disabled and are enabled only by list_ItemSelected, so Delete
        /// always acts on a selected record.
        /// </summary>
        private void Menu()
        {
            try
            {

                Del = new ToolbarItem

                {
                    IconImageSource = "Delete.png",
                    Priority = 1,
                    Order = ToolbarItemOrder.Primary,
                    Command = new Command(async () =>
            {
                await new SARepository<FTxtEnterd>(App.Database).DelAsync(FEviewModel.FItem);
                Del.IsEnabled = false;
                        exit.IsEnabled = false;
                        FEviewModel.IsRefreshing = true;
                    })
                };
                ToolbarItems.Add(Del);
                exit = new ToolbarItem

                {
                    Text = "X",
                    Priority = 2,
                    Order = ToolbarItemOrder.Primary,
                    Command = new Command(() =>
                    {
                        Del.IsEnabled = false;
                        exit.IsEnabled = false;
                        FEviewModel.IsRefreshing = true;
                    })
                };

                ToolbarItems.Add(exit);
                Del.IsEnabled = false;
                exit.IsEnabled = false;
            }
            catch   { }
        }


        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try 
            { 
            // Both Name and Detial must be non-empty for Save to be enabled; a null FItem also
            // counts as empty.
            if (string.IsNullOrEmpty(FEviewModel.FItem?.Detial) || string.IsNullOrEmpty(FEviewModel.FItem?.Name))
            { FEviewModel.IsOk = false;
                menu.IsEnabled = FEviewModel.IsOk;
            }
            else
            { FEviewModel.IsOk = true;
                    menu.IsEnabled = FEviewModel.IsOk;

                }
            // The comparison is true whenever Name is not null, so the counter shows the
            // characters left out of 20; for example, "Rent" gives 16.
            if (FEviewModel.FItem?.Name?.Length >= 0)
                FEviewModel.Counter = 20 - FEviewModel.FItem.Name.Length;
            }
            catch   { }
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Leading spaces and every "/" are removed before the empty check, so a name of
                // only spaces or slashes is rejected without an alert.
                FEviewModel.FItem.Name = FEviewModel.FItem.Name.TrimStart();
                FEviewModel.FItem.Name = FEviewModel.FItem.Name.Replace("/", "");
                FEviewModel.FItem.Detial = FEviewModel.FItem.Detial.Replace("/", "");

                if (FEviewModel.FItem.Name.Length == 0 || FEviewModel.FItem.Detial.Length == 0)
                {


                    return;
                }
                if (FEviewModel.Edit)
                {
                    // Names are compared with all spaces removed, so "Cash Box" and "CashBox"
                    // count as duplicates and block the insert.
                    var item = await new SARepository<FTxtEnterd>(App.Database).GetAsync(c => System.Text.RegularExpressions.Regex.Replace(c.Name, " ", "") == System.Text.RegularExpressions.Regex.Replace(FEviewModel.FItem.Name, " ", ""));
                    if (item != null)
                    {
                        await App.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Alert"), App._resourceApp.GetString("dubOp"), App._resourceApp.GetString("ok"));

                        return;

                    }
                    await new SARepository<FTxtEnterd>(App.Database).SaveEntityAsync(FEviewModel.FItem);
                    FEviewModel.IsRefreshing = true;
                }
                else
                {

                     // This branch is reached after a list selection, which sets Edit to false, so
                     // the existing record is updated rather than inserted.
                     await new SARepository<FTxtEnterd>(App.Database).UpdateAsync(FEviewModel.FItem);

                    Del.IsEnabled =false;
                    exit.IsEnabled =false;
                    FEviewModel.IsRefreshing = true;
                }

            }
            catch (Exception ex)
            {
                // Any exception from trimming or the repository is shown to the user instead of
                // propagating out of the async void handler.
                await App.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }

        }

        private void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is not null)
            {
                try 
                { 
                    FTxtEnterd item = e.SelectedItem as FTxtEnterd;
                Del.IsEnabled = true;
                exit.IsEnabled = true;
                FEviewModel.hight = 300;
                FEviewModel.Edit = false;
                FEviewModel.FItem = item;
                }
                catch { }
            }

            ((ListView)sender).SelectedItem = null; // de-select the row
        }
    }
}
