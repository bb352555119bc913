/*
 * Exports the page's transaction list as a report, through a platform service for the PDF button
 * and through ExcelHelper for the Excel button. Both handlers reset App.ReportFileName, stop with
 * an alert when there are no transactions, and ask for a file name. They then build the same
 * five-item list of user, date-ordered transactions, current account, description and company
 * record, so both report paths get identical input in the same positions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using SmartAccount.Models;
using SmartAccount.Call;
using System.Linq.Expressions;
using SmartAccount.Services;

namespace SmartAccount
{
	public partial class DoTransaction : ContentPage
	{
        private async void Pdf_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Cleared first so that a cancelled or failed export leaves no file name from an
                // earlier run.
                App.ReportFileName = string.Empty;
                if (transactionList.Count == 0)
                {
                    await DisplayAlert(App._resourceApp.GetString("_Trans"), App._resourceApp.GetString("noData"), App._resourceApp.GetString("ok"));
                    return;
                }

                // DisplayPromptAsync returns null when the user cancels, so the pattern match
                // fails and nothing is exported; the last argument pre-fills the name box.
                if (await DisplayPromptAsync(App._resourceApp.GetString("Name"), App._resourceApp.GetString("FileName"), "OK", "Cancel", null, -1, null, "SmartAccRep") is string _fileText)
                {

                    App.ReportFileName = HelpClass.GetFileName(_fileText, "pdf");

                    var lst = transactionList.OrderBy(a => a.TranDate);
                    // Company details are read only from the row whose Id is 1.
                    Company_INFO company_INFO = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);



                    // The list is untyped, so this order is all that tells the items apart; the
                    // Excel handler builds it the same way.
                    List<object> _Obj = new List<object>() { _User, lst.ToList(), CurrentAcc, _Desc, company_INFO };
                    DependencyService.Get<IFontPath>().GetFontPath(_Obj, null);
                }

            }
            catch (Exception ex)
            {
                // Any exception raised along the way, including from the repository, is shown as
                // an error alert instead of escaping this async void handler.
                await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }

        }
        private async void Excel_Clicked(object sender, EventArgs e)
        {
            try
            {
                App.ReportFileName = string.Empty;
                if (transactionList.Count == 0)
                {
                    await DisplayAlert(App._resourceApp.GetString("_Trans"), App._resourceApp.GetString("noData"), App._resourceApp.GetString("ok"));
                    return;
                }
                if (await DisplayPromptAsync(App._resourceApp.GetString("Name"), App._resourceApp.GetString("FileName"), "OK", "Cancel", null, -1, null, "ExcelSmartAcc") is string _fileText)
                {


                    // Same steps as the PDF handler, except for the xlsx extension, the default
                    // name and ExcelReport.Account as the report kind.
                    App.ReportFileName = HelpClass.GetFileName(_fileText, "xlsx");
                    var lst = transactionList.OrderBy(a => a.TranDate);
                    Company_INFO company_INFO = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);
                    List<object> _Obj = new List<object>() { _User, lst.ToList(), CurrentAcc, _Desc, company_INFO };

                    // Awaited, so exceptions raised while writing the workbook reach the catch
                    // below.
                    await ExcelHelper.WriteToExcel(_Obj, ExcelReport.Account);
                }


            }
            catch (Exception ex)
            {
                await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }

        }
    }
}
