/*
 * Handles a tap on an ImageButton in a list row: it plays a short press animation, reads the row
 * Grid's BindingContext and acts by its type. Currency, TranType, UserGroup and Region rows are
 * deleted after a check for linked records and a confirmation. An Account row opens a new
 * transaction page for its currency. Before a deletion, stored defaults that it would invalidate
 * are cleared.
 */
using Rg.Plugins.Popup.Services;
using SmartAccount.Setting;
using System;
using System.Text;
using Xamarin.Forms;

namespace SmartAccount.Models
{
    public class ExpandButtonTriggerAction : TriggerAction<ImageButton>
    {
        /// <summary>
        /// Null when the main page is not a Main, in which case DoNewTran throws.
        /// </summary>
        Main RootPage => Application.Current.MainPage as Main;

        /// <summary>
        /// The button's direct parent must be a Grid whose BindingContext is the row item.
        /// </summary>
        protected override async void Invoke(ImageButton sender)
        {
            await sender.ScaleTo(0.95, 50, Easing.CubicOut);
            var item = sender.Parent as Grid;
            var id = item.BindingContext;
            // Execute only queues work on the main thread, so the scale-back animation does not
            // wait for the delete or the navigation.
            Execute(id);
            await sender.ScaleTo(1, 50, Easing.CubicIn);
        }
        private async void DoNewTran(int CurId)
        {
           // Passes 0 when Settings.IsBasic is set and 2 otherwise, with id 0 and the currency id.
           int Simply = 0;
            if (!Settings.IsBasic) Simply = 2;

            var addTran = new AddTranPage(0, Simply, CurId);
            await this.RootPage.Detail.Navigation.PushAsync(addTran);
        }
        void Execute(object sender)
        {

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (sender is Currency)
                    {
                        var item = sender as Currency;

                        // In effect Id > 1, so the record with Id 1 is never deleted here.
                        if (item != null && item.Id > 0 && item.Id > 1)
                        {
                            // If Transactions was not loaded, it is null, the comparison is false
                            // and the deletion goes ahead.
                            if (item.Transactions?.Count > 0)
                            {
                                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Alert"),
                                    App._resourceApp.GetString("DelClass"), App._resourceApp.GetString("ok"));
                                return;
                            }
                            // The default currency is stored by name, so it is cleared only when
                            // it equals this CurName.
                            if (!string.IsNullOrEmpty(Settings.DefCurrency) && Settings.DefCurrency == item.CurName)
                                Settings.DefCurrency = null;

                            DeleteCls(item);
                        }
                    }
                    else if (sender is TranType)
                    {
                        var item = sender as TranType;

                        if (item != null && item.Id > 0 && item.Id > 1)
                        {
                            if (item.Transactions?.Count > 0)
                            {
                                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Alert"),
                                    App._resourceApp.GetString("DelClass"), App._resourceApp.GetString("ok"));
                                return;
                            }
                            // DefTRTYPE holds the type picker's index. It points at this type, or at
                            // a later one that the delete shifts, when it is not below this index.
                            if (!string.IsNullOrEmpty(Settings.DefTRTYPE) && int.Parse(Settings.DefTRTYPE) >= (await new SARepository<TranType>(App.Database).GetALLWhereAsync(t => t.Id < item.Id)).Count)
                                Settings.DefTRTYPE = null;

                            DeleteCls(item);

                        }
                    }
                    else if (sender is UserGroup)
                    {
                        var item = sender as UserGroup;

                        if (item != null && item.Id > 0 && item.Id > 1)
                        {
                            if (item.Users?.Count > 0)
                            {
                                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Alert"),
                                    App._resourceApp.GetString("DelClass"), App._resourceApp.GetString("ok"));
                                return;
                            }
                            // DefACC holds a picker index, as DefTRTYPE does.
                            if (!string.IsNullOrEmpty(Settings.DefACC) && int.Parse(Settings.DefACC) >= (await new SARepository<UserGroup>(App.Database).GetALLWhereAsync(g => g.Id < item.Id)).Count)
                                Settings.DefACC = null;

                            DeleteCls(item);

                        }
                    }
                    else if (sender is Region)
                    {
                        // Regions have no Id guard; any non-null region without users can be
                        // deleted.
                        var item = sender as Region;

                        if (item != null)
                        {
                            if (item.Users?.Count > 0)
                            {
                                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Alert"),
                                    App._resourceApp.GetString("DelClass"), App._resourceApp.GetString("ok"));
                                return;
                            }

                            DeleteCls(item);

                        }
                    }
                    else
                    {
                        // Any other context is taken as an Account; a non-Account makes item null,
                        // and the exception goes to the catch below as an error alert.
                        Account item = sender as Account;
                        DoNewTran(item.CurrencyId);
                    }


                }
                catch (Exception e)
                {
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), e.Message, App._resourceApp.GetString("ok"));
                }
            });
        }
        /// <summary>
        /// Deletes nothing unless the user picks "ok". The delete blocks with Wait before the
        /// topmost popup page is popped, so the popup closes only after the row is gone.
        /// </summary>
        private async void DeleteCls<T>(T item) where T : new()
        {
            var result = await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Del")
                , App._resourceApp.GetString("rySure"), App._resourceApp.GetString("ok"),
                App._resourceApp.GetString("NO"));

            if (result)
            {
                new SARepository<T>(App.Database).DelAsyncrec(item).Wait();
                await PopupNavigation.Instance.PopAsync(true);
            }

        }
    }
}
