/*
 * Hosts the app's side menu beside a detail pane whose navigation stack starts at MainPage under a
 * blue bar. Each menu choice arrives as an integer id in NavigateFromMenu, which shows the
 * matching popup through PopupNavigation, or pushes a settings page onto the detail stack, and
 * then hides the menu. The info entry first loads the company record with Id 1 from App.Database
 * and binds it to a popup. Exceptions in NavigateFromMenu are discarded, while failures in the
 * info path are shown as a localized alert.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SmartAccount.Call;
using SmartAccount.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class Main : MasterDetailPage
    {
        Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();
        public Main()
        {
            InitializeComponent();
            Detail = new NavigationPage(new MainPage())
            {
                BarBackgroundColor = Color.FromRgb(0, 118, 202),
                BarTextColor = Color.White,
            };
            // In Popover mode the menu lies over the detail pane, so each handled case sets
            // IsPresented to false to hide it after acting.
            MasterBehavior = MasterBehavior.Popover;
        }
        /// <summary>
        /// The id is compared with MenuItemType values cast to int. Report, SalesInvoice, Makeup,
        /// Log and unknown ids do nothing, so the menu stays open for them.
        /// </summary>
        public async Task NavigateFromMenu(int id)
        {
            try
            {
                switch (id)
                {
                    case (int)MenuItemType.Sales:

                        await PopupNavigation.Instance.PushAsync(new AddTranType(), true);
                        // On Android only, this waits 100 ms after the popup push finishes and
                        // then hides the menu; on other platforms the menu is hidden at once.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await Task.Delay(100);
                        }
                        IsPresented = false;
                        break;
                    case (int)MenuItemType.User:

                        // User and UserInovice both open userGroup, passing false here and true
                        // for UserInovice.
                        await PopupNavigation.Instance.PushAsync(new userGroup(false), true);
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await Task.Delay(100);
                        }
                        IsPresented = false;
                        break;
                    case (int)MenuItemType.UserInovice:

                        await PopupNavigation.Instance.PushAsync(new userGroup(true), true);
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await Task.Delay(100);
                        }
                        IsPresented = false;
                        break;
                    case (int)MenuItemType.CurrencyExchange:
                        await PopupNavigation.Instance.PushAsync(new AddCurrency(), true);
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await Task.Delay(100);
                        }
                        IsPresented = false;
                        break;
                    case (int)MenuItemType.Report:
                        break;
                    case (int)MenuItemType.info:
                        // Info_Clicked is async void and is not awaited, so the delay and menu
                        // close run as soon as it starts, possibly before its database read ends.
                        // Its errors never reach this method's catch.
                        Info_Clicked();
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await Task.Delay(100);
                        }
                        IsPresented = false;
                        break;
                    case (int)MenuItemType.Help:
                        await PopupNavigation.Instance.PushAsync(new HelpPage(0), true);
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await Task.Delay(100);
                        }
                        IsPresented = false;
                        break;
                    case (int)MenuItemType.Setting:
                        // Settings goes onto the detail pane's own navigation stack, not into a
                        // popup.
                        await Detail.Navigation.PushAsync(new SOptions(0));
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await Task.Delay(100);
                        }
                        IsPresented = false;
                        break;
                    case (int)MenuItemType.SalesInvoice:

                        break;
                    case (int)MenuItemType.Makeup:
                        break;
                    case (int)MenuItemType.Log:
                        break;
                    default:
                        break;
                }
            }
            catch
            {
            }
        }

        private async void Info_Clicked()
        {
            try
            {
                Company_INFO cominfo = new Company_INFO();
                // The record with Id 1 replaces the empty instance created on the line above.
                cominfo = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);
                if (cominfo != null)
                {
                }
                else
                {
                    // When no record is found, a blank Company_INFO is bound, so the info popup
                    // still opens with empty fields.
                    cominfo = new Company_INFO();
                }
                Info info = new Info()
                {
                    BindingContext = cominfo
                };
                await PopupNavigation.Instance.PushAsync(info, true);
            }
            catch (Exception ex)
            {
                // Both the alert title and the button text are read from the app's resource
                // strings.
                await App.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
    }
}
