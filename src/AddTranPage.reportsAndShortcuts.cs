/*
 * Handlers on the add-transaction page that export the current user's transactions, drive a
 * suggestion list for the note entry, and open a report page. TrReport and Excel_Clicked follow
 * the same steps: clear App.ReportFileName, load the transactions for CurrencyId and the current
 * user, ask for a file name, sort by TranDate, call updateInfo, then pass a list of user,
 * transactions, CurrentAcc, _Desc and the company record with Id 1 to the IFontPath service or to
 * ExcelHelper. Detail_TextChanged filters _FEList from the text typed after a "/", and
 * Detail_ItemSelected writes the chosen detail into the note. Export errors are shown in an alert,
 * while errors in the text filter are ignored.
 */
using SmartAccount.Call;
using SmartAccount.Models;
using SmartAccount.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount;

public partial class AddTranPage : ContentPage
{
#nullable enable
    async void TrReport(object sender, EventArgs e)
	{
        try
        {
            // Cleared first, so any early return below leaves no file name from an earlier export.
            App.ReportFileName = string.Empty;

            if (_CurrUser0==null)
                return;

            System.Linq.IOrderedEnumerable<Transaction> lst = null;
            System.Collections.ObjectModel.ObservableCollection<Transaction> tranList = new();

            // Nothing is exported unless the selected account name equals the current user's name.
            if (AccName == _CurrUser0.Name)
            {
                List<Transaction> tList = await new SARepository<Transaction>(App.Database).GetALLWhereAsync(t=> t.CurrencyId == CurrencyId && t.UserId == _CurrUser0.Id);

                if (tList?.Count == 0)
                {
                    await DisplayAlert(App._resourceApp.GetString("_Trans"), App._resourceApp.GetString("noData"), App._resourceApp.GetString("ok"));
                    return;
                }

                string? acc = await DisplayPromptAsync(App._resourceApp.GetString("Name"), App._resourceApp.GetString("FileName"), "OK", "Cancel", null, -1, null, "SmartAccRep");

                // A null answer means the prompt was cancelled.
                if (acc == null)
                    return;

                // The typed name is turned into a file name with a pdf extension before the data
                // is gathered.
                App.ReportFileName = HelpClass.GetFileName(acc,"pdf");

                // Inserting at index 0 reverses the loaded order, and the stable OrderBy then
                // keeps that reversed order among equal dates: loaded A then B on the same day
                // gives B then A.
                foreach (Transaction x in tList)
                    tranList.Insert(0, x);

                lst = tranList.OrderBy(a => a.TranDate);
                await updateInfo();
                Company_INFO? b = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);

                // The report data is passed by position: user, sorted transactions, CurrentAcc,
                // _Desc, company record; Excel_Clicked builds the same list.
                var r = new System.Collections.Generic.List<object>
                        {
                            _CurrUser0,
                            lst.ToList(),
                            CurrentAcc,
                            _Desc,
                            b
                        };
                DependencyService.Get<IFontPath>().GetFontPath(r, null);
            }

        }
        catch (Exception ex)
        {
            await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
        }
	}

    async void Excel_Clicked(object sender, EventArgs e)
    {
        try
        {
            App.ReportFileName = string.Empty;

            if (_CurrUser0 == null)
                return;

            System.Linq.IOrderedEnumerable<Transaction> lst = null;
            System.Collections.ObjectModel.ObservableCollection<Transaction> tranList = new();

            if (AccName == _CurrUser0.Name)
            {
                List<Transaction> tList = await new SARepository<Transaction>(App.Database).GetALLWhereAsync(t => t.CurrencyId == CurrencyId && t.UserId == _CurrUser0.Id);

                if (tList?.Count == 0)
                {
                    await DisplayAlert(App._resourceApp.GetString("_Trans"), App._resourceApp.GetString("noData"), App._resourceApp.GetString("ok"));
                    return;
                }

                string? add = await DisplayPromptAsync(App._resourceApp.GetString("Name"), App._resourceApp.GetString("FileName"), "OK", "Cancel", null, -1, null, "ExcelSmartAcc");

                if (add == null)
                    return;

                // Same flow as TrReport, but the file name gets an xlsx extension and the data
                // goes to ExcelHelper.
                App.ReportFileName = HelpClass.GetFileName(add,"xlsx");

                foreach (Transaction x in tList)
                    tranList.Insert(0, x);

                lst = tranList.OrderBy(a => a.TranDate);
                await updateInfo();

                Company_INFO? b = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);

                var r = new System.Collections.Generic.List<object>
                           {
                            _CurrUser0,
                            lst.ToList(),
                            CurrentAcc,
                            _Desc,
                            b
                           };
                await ExcelHelper.WriteToExcel(r,ExcelReport.Account);
            }

        }
        catch (Exception ex)
        {
            await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
        }
    }

    private void Detail_TextChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            // The suggestion list appears only while the note contains a "/"; removing it hides
            // the list.
            if (e.NewTextValue.ToLower().Contains("/"))
            {
                if (_FEList.Count > 0)
                {
                    _ListDetail.IsVisible = e.NewTextValue.Length > 0;

                    // A note that is only "/" or ends at its first "/" shows every entry: "rent/"
                    // gives the full list.
                    if (e.NewTextValue.Count() == 1 || e.NewTextValue.Substring(e.NewTextValue.IndexOf("/")).Length == 1)
                    {
                        _ListDetail.ItemsSource = _FEList;
                        return;
                    }
                    
                    // The filter text is everything after the first "/", so "rent/fo" filters on
                    // "fo".
                    string result = e.NewTextValue.Substring(e.NewTextValue.IndexOf("/") + 1);
                    
                    // A space right after the "/" ends suggesting by dropping the last character
                    // from the note.
                    if (result?.Substring(0, 1) == " ")
                    {
                        _Note.Text = e.NewTextValue.Remove(e.NewTextValue.Length-1);
                        return;
                    }

                    // When no name matches, the list is hidden and every "/" is removed: "x/zz"
                    // becomes "xzz".
                    if (_FEList?.Where(a => a.Name.ToLower().Contains(result.ToLower())).Count() == 0)
                    {
                        _ListDetail.IsVisible = false;
                        _Note.Text = e.NewTextValue.Replace("/", "");
                        return;
                    }

                    // Matching ignores case and looks for the filter text anywhere in Name.
                    _ListDetail.ItemsSource = _FEList.Where(a => a.Name.ToLower().Contains(result.ToLower()));
                }
            }
            else
            {
                _ListDetail.IsVisible = false;
            }
        }
        catch { }
    }

    async void Detail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
	{
		// Setting SelectedItem to null at the end raises this event again with null, which this
		// check skips.
		if (e.SelectedItem != null)
		{
			try
			{
				// Filtering used Name, but the text put into the note is Detial.
				FTxtEnterd f = e.SelectedItem as FTxtEnterd;
				// The "/" and the letters typed after it are replaced with the selected detail.
				_Note.Text = _Note.Text.Remove(_Note.Text.IndexOf("/")) + f.Detial;
				_ListDetail.IsVisible = false;
			}
			catch (Exception ex)
			{

               await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
			}
			((ListView)sender).SelectedItem = null;
		}
	}

    void Report(object sender, EventArgs e)
    {
		// The query task is handed to Report without awaiting it, and only transactions with a
		// non-zero UserId are asked for.
		Task<List<Transaction>> lst = new SARepository<Transaction>(App.Database).GetAllWhereChildAsync(a => a.UserId!=0);
        _=Navigation.PushAsync(new Report(lst,_CurrUser0));
    }
}
#nullable disable
