/*
 * Recomputes the report page's transaction lists and balances whenever the currency picker
 * changes, and lets the user share a tapped transaction as text or as a voucher page. The currency
 * handler filters _TranList into three lists built with the same user, group, type, currency and
 * region tests: every matching row for the running balance, rows inside the date range for the
 * list, and rows before the range for the opening balance. It then writes the totals into labels
 * and copies those label texts into _RepClass. A row tap goes from list_ItemSelected to
 * TranShare_Clicked, which either calls ShareTransaction or opens a VoucherPage modally.
 */
namespace SmartAccount
{
	public partial class Report : global::Xamarin.Forms.ContentPage
	{		
		void pickOfCUR_SelectedIndexChanged(object sender, global::System.EventArgs e)
		{
			try
			{
				// Nothing is recomputed until the transaction list has been loaded, so the labels
				// keep their previous values.
				if ((this._TranList != null))
				{
					global::Xamarin.Forms.Picker picker = (sender as global::Xamarin.Forms.Picker);
					// A null selection makes cur.Id throw, and the catch at the end reports that
					// as an alert.
					global::SmartAccount.Models.Currency cur = (picker.SelectedItem as global::SmartAccount.Models.Currency);
					this.CurrId = cur.Id;
					this.CurrType.Text = cur.Desc;
					this.BtnPkrCUR.Text = cur.CurName;
					// query takes every matching row of any date for the balance in Amnt, lstDate
					// the rows dated from _FromDate to _ToDate inclusive for the list and footer,
					// and initlst the rows dated before _FromDate for the opening balance;
					// comparing .Date values ignores the time of day.
					global::System.Collections.Generic.List<global::SmartAccount.Models.Transaction> query = null;
					this.lstDate = null;
					this.initlst = null;
					// With search text present, rows are limited to userSelected's transactions;
					// the text itself is not matched against any field here.
					if (!string.IsNullOrEmpty(this.Searchbar.Text))
					{
						// A type filter applies only when a type is picked and the type button
						// does not show the localized All text.
						if (((this.pickOfType.SelectedIndex == -1) || (this.BtnPkrType.Text == global::SmartAccount.App._resourceApp.GetString("All"))))
						{
							query = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => (d.UserId.Equals(this.userSelected.Id) && d.CurrencyId.Equals(this.CurrId))));
							this.lstDate = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => (d.UserId.Equals(this.userSelected.Id) && ((d.CurrencyId.Equals(this.CurrId) && (d.TranDate.Date.CompareTo(this._FromDate.Date) >= 0)) && (d.TranDate.Date.CompareTo(this._ToDate.Date) <= 0)))));
							// CompareTo returning -1 marks a date earlier than _FromDate, so these
							// rows form the balance carried into the range.
							this.initlst = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => (d.UserId.Equals(this.userSelected.Id) && (d.CurrencyId.Equals(this.CurrId) && d.TranDate.Date.CompareTo(this._FromDate.Date).Equals((-1))))));
							((global::Xamarin.Forms.ItemsView<global::Xamarin.Forms.Cell>)this.list).ItemsSource = this.lstDate;
						}
						else
						{
							query = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction a) => (a.UserId.Equals(this.userSelected.Id) && (a.CurrencyId.Equals(this.CurrId) && a.TranTypeId.Equals(this.TypeId)))));
							this.lstDate = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => ((d.UserId.Equals(this.userSelected.Id) && (d.CurrencyId.Equals(this.CurrId) && d.TranTypeId.Equals(this.TypeId))) && ((d.TranDate.Date.CompareTo(this._FromDate.Date) >= 0) && (d.TranDate.Date.CompareTo(this._ToDate.Date) <= 0)))));
							this.initlst = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => ((d.UserId.Equals(this.userSelected.Id) && (d.CurrencyId.Equals(this.CurrId) && d.TranTypeId.Equals(this.TypeId))) && d.TranDate.Date.CompareTo(this._FromDate.Date).Equals((-1)))));
							((global::Xamarin.Forms.ItemsView<global::Xamarin.Forms.Cell>)this.list).ItemsSource = this.lstDate;
						}
					}
					else if (((this.pickOfType.SelectedIndex == -1) || (this.BtnPkrType.Text == global::SmartAccount.App._resourceApp.GetString("All"))))
					{
						// With the All group, rows of users 1 and 2 and rows whose Owner is not 0
						// are left out.
						if ((this.currGroup.Text == global::SmartAccount.App._resourceApp.GetString("All")))
						{
							query = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => ((d.CurrencyId.Equals(this.CurrId) && (d.UserId != 1)) && ((d.UserId != 2) && d.Owner.Equals(0)))));
							this.lstDate = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => ((d.CurrencyId.Equals(this.CurrId) && (d.UserId != 1)) && ((d.UserId != 2) && ((d.Owner == 0) && ((d.TranDate.Date.CompareTo(this._FromDate.Date) >= 0) && (d.TranDate.Date.CompareTo(this._ToDate.Date) <= 0)))))));
							this.initlst = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => ((d.CurrencyId.Equals(this.CurrId) && (d.UserId != 1)) && ((d.UserId != 2) && ((d.Owner == 0) && d.TranDate.Date.CompareTo(this._FromDate.Date).Equals((-1)))))));
							((global::Xamarin.Forms.ItemsView<global::Xamarin.Forms.Cell>)this.list).ItemsSource = this.lstDate;
						}
						else
						{
							// userGroup is used as a one-based position in UsrGrp, so userGroup 3
							// filters on UsrGrp[2].Id and a value of 0 would index -1 and throw; a
							// row whose User is null also throws here.
							query = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => (d.User.UserGroupId.Equals(this.UsrGrp[(this.userGroup - 1)].Id) && d.CurrencyId.Equals(this.CurrId))));
							this.lstDate = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => (d.User.UserGroupId.Equals(this.UsrGrp[(this.userGroup - 1)].Id) && ((d.CurrencyId.Equals(this.CurrId) && (d.TranDate.Date.CompareTo(this._FromDate.Date) >= 0)) && (d.TranDate.Date.CompareTo(this._ToDate.Date) <= 0)))));
							this.initlst = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => (d.User.UserGroupId.Equals(this.UsrGrp[(this.userGroup - 1)].Id) && (d.CurrencyId.Equals(this.CurrId) && d.TranDate.Date.CompareTo(this._FromDate.Date).Equals((-1))))));
							((global::Xamarin.Forms.ItemsView<global::Xamarin.Forms.Cell>)this.list).ItemsSource = this.lstDate;
						}
					}
					else if ((this.currGroup.Text == global::SmartAccount.App._resourceApp.GetString("All")))
					{
						// Same tests as the All-group branch above, with TranTypeId also required
						// to equal TypeId.
						query = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => ((d.CurrencyId.Equals(this.CurrId) && d.TranTypeId.Equals(this.TypeId)) && ((d.UserId != 1) && ((d.UserId != 2) && d.Owner.Equals(0))))));
						this.lstDate = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => ((d.CurrencyId.Equals(this.CurrId) && d.TranTypeId.Equals(this.TypeId)) && ((d.UserId != 1) && ((d.UserId != 2) && ((d.Owner == 0) && ((d.TranDate.Date.CompareTo(this._FromDate.Date) >= 0) && (d.TranDate.Date.CompareTo(this._ToDate.Date) <= 0))))))));
						this.initlst = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => ((d.CurrencyId.Equals(this.CurrId) && d.TranTypeId.Equals(this.TypeId)) && ((d.UserId != 1) && ((d.UserId != 2) && ((d.Owner == 0) && d.TranDate.Date.CompareTo(this._FromDate.Date).Equals((-1))))))));
						((global::Xamarin.Forms.ItemsView<global::Xamarin.Forms.Cell>)this.list).ItemsSource = this.lstDate;
					}
					else
					{
						// Same group test as the branch above without a type, with TranTypeId also
						// required to equal TypeId.
						query = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => (d.User.UserGroupId.Equals(this.UsrGrp[(this.userGroup - 1)].Id) && (d.CurrencyId.Equals(this.CurrId) && d.TranTypeId.Equals(this.TypeId)))));
						this.lstDate = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => (d.User.UserGroupId.Equals(this.UsrGrp[(this.userGroup - 1)].Id) && ((d.CurrencyId.Equals(this.CurrId) && d.TranTypeId.Equals(this.TypeId)) && ((d.TranDate.Date.CompareTo(this._FromDate.Date) >= 0) && (d.TranDate.Date.CompareTo(this._ToDate.Date) <= 0))))));
						this.initlst = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this._TranList, (global::SmartAccount.Models.Transaction d) => (d.User.UserGroupId.Equals(this.UsrGrp[(this.userGroup - 1)].Id) && ((d.CurrencyId.Equals(this.CurrId) && d.TranTypeId.Equals(this.TypeId)) && d.TranDate.Date.CompareTo(this._FromDate.Date).Equals((-1))))));
						((global::Xamarin.Forms.ItemsView<global::Xamarin.Forms.Cell>)this.list).ItemsSource = this.lstDate;
					}
					// The region filter narrows the three lists already built, so it combines with
					// whichever branch ran; it is skipped when IsFundorTr is set.
					if (((this.PickOfRegion.SelectedIndex != -1) && (this.RegionName.Name != global::SmartAccount.App._resourceApp.GetString("All")) && !this.IsFundorTr))
					{
						query = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(query, (global::SmartAccount.Models.Transaction d) => (d.User.RegionId == this.RegionName.Id)));
						this.lstDate = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this.lstDate, (global::SmartAccount.Models.Transaction d) => (d.User.RegionId == this.RegionName.Id)));
						this.initlst = global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Where(this.initlst, (global::SmartAccount.Models.Transaction d) => (d.User.RegionId == this.RegionName.Id)));
						((global::Xamarin.Forms.ItemsView<global::Xamarin.Forms.Cell>)this.list).ItemsSource = this.lstDate;
					}
					// The balance is credit minus debit over all dates: debits of 100 and credits
					// of 30 give (100 - 30) * -1 = -70, which is labelled Debit below.
					decimal total = ((global::System.Linq.Enumerable.Sum(query, (global::System.Func<global::SmartAccount.Models.Transaction, decimal>)((item) => item.Debit)) - global::System.Linq.Enumerable.Sum(query, (global::System.Func<global::SmartAccount.Models.Transaction, decimal>)((item) => item.Credit))) * decimal.MinusOne);
					this.Amnt.Text = string.Format(global::SmartAccount.App.AmtFormat, total);
					// A zero total falls to the else branch and is labelled Credit.
					if ((total < decimal.Zero))
					{
						this.DescAmnt.Text = (global::SmartAccount.App._resourceApp.GetString("Debit") + " : ");
					}
					else
					{
						this.DescAmnt.Text = (global::SmartAccount.App._resourceApp.GetString("Credit") + " : ");
					}
					// Footer labels are cleared first so an empty range leaves no totals from the
					// previous currency.
					this.FTotal.Text = string.Empty;
					this.FDebit.Text = string.Empty;
					this.FCredit.Text = string.Empty;
					if ((this.lstDate.Count > 0))
					{
						((global::Xamarin.Forms.VisualElement)this.currentBal).IsVisible = true;
						((global::Xamarin.Forms.VisualElement)this.FooterTotal).IsVisible = true;
						decimal totalDebit = global::System.Linq.Enumerable.Sum(this.lstDate, (global::System.Func<global::SmartAccount.Models.Transaction, decimal>)((item) => item.Debit));
						decimal totalCredit = global::System.Linq.Enumerable.Sum(this.lstDate, (global::System.Func<global::SmartAccount.Models.Transaction, decimal>)((item) => item.Credit));
						decimal differenceDC = ((totalDebit - totalCredit) * decimal.MinusOne);
						// initDc uses the same credit-minus-debit sign as the total, over the rows
						// before the range.
						decimal initDc = ((global::System.Linq.Enumerable.Sum(this.initlst, (global::System.Func<global::SmartAccount.Models.Transaction, decimal>)((item) => item.Debit)) - global::System.Linq.Enumerable.Sum(this.initlst, (global::System.Func<global::SmartAccount.Models.Transaction, decimal>)((item) => item.Credit))) * decimal.MinusOne);
						this.currentBal.Text = (global::SmartAccount.App._resourceApp.GetString("Intbal") + string.Format(global::SmartAccount.App.AmtFormat, initDc));
						// A zero opening balance changes no colour and keeps whatever colour the
						// previous run set.
						if ((initDc > decimal.Zero))
						{
							this.currentBal.TextColor = global::Xamarin.Forms.Color.Green;
						}
						if ((initDc < decimal.Zero))
						{
							this.currentBal.TextColor = global::Xamarin.Forms.Color.Red;
						}
						this.FTotal.Text = string.Format(global::SmartAccount.App.AmtFormat, differenceDC);
						this.FDebit.Text = string.Format(global::SmartAccount.App.AmtFormat, totalDebit);
						this.FCredit.Text = string.Format(global::SmartAccount.App.AmtFormat, totalCredit);
						// Here a zero difference is labelled Debit, whereas a zero total above is
						// labelled Credit.
						if ((differenceDC > decimal.Zero))
						{
							this.Ttype.Text = global::SmartAccount.App._resourceApp.GetString("Credit");
						}
						else
						{
							this.Ttype.Text = global::SmartAccount.App._resourceApp.GetString("Debit");
						}
					}
					else
					{
						((global::Xamarin.Forms.VisualElement)this.currentBal).IsVisible = false;
						// Clearing the text also makes _RepClass below record an empty opening
						// balance.
						this.currentBal.Text = string.Empty;
						((global::Xamarin.Forms.VisualElement)this.FooterTotal).IsVisible = false;
					}
					this._RepClass = null;
					// _RepClass is built last because it copies the label texts just written;
					// building it earlier would store the previous currency's figures.
					this._RepClass = new global::SmartAccount.Models.RepClass
					{
						CurrGroup = this.currGroup.Text,
						TrType = this.BtnPkrType.Text,
						currency = this.CurrType.Text,
						_fromDate = this._FromDate,
						_toDate = this._ToDate,
						_searchName = this.Searchbar.Text,
						_initbal = this.currentBal.Text,
						debitTotal = this.FDebit.Text,
						creditTotal = this.FCredit.Text,
						diffDC = this.FTotal.Text,
						_currentBal = this.Amnt.Text
					};
				}
			}
			catch (global::System.Exception ex)
			{
				// The alert is not awaited, so the handler returns while it is still showing.
				global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert(global::SmartAccount.App._resourceApp.GetString("error"), ex.Message, global::SmartAccount.App._resourceApp.GetString("ok"));
				return;
			}
		}
		async void list_ItemSelected(object sender, global::Xamarin.Forms.SelectedItemChangedEventArgs e)
		{
			try
			{
				// Setting SelectedItem to null below raises this event again with a null item,
				// which this check ignores.
				if ((e.SelectedItem != null))
				{
					// TranShare_Clicked is not awaited, so the selection is cleared while its
					// action sheet is still open; clearing it lets the same row be tapped again.
					TranShare_Clicked(((global::SmartAccount.Models.Transaction)e.SelectedItem));
					((global::Xamarin.Forms.ListView)sender).SelectedItem = null;
				}
				return;
			}
			catch (global::System.Exception ex)
			{
				await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert(global::SmartAccount.App._resourceApp.GetString("error"), ex.Message, global::SmartAccount.App._resourceApp.GetString("ok"));
				return;
			}
		}
		async void TranShare_Clicked(global::SmartAccount.Models.Transaction tran)
		{
			// Any exception in this block reaches the empty catch below, so a failed action sheet
			// or voucher push shows no message.
			try
			{
				if ((tran == null))
				{
					return;
				}
				{
					// Cancelling returns the Exit text or null, which matches neither option, so
					// nothing happens.
					string action = await DisplayActionSheet(global::SmartAccount.App._resourceApp.GetString("share"), global::SmartAccount.App._resourceApp.GetString("Exit"), null, global::SmartAccount.App._resourceApp.GetString("ShareAsText"), global::SmartAccount.App._resourceApp.GetString("ShareAsPdf"));
					string actionV5 = action;
					if ((actionV5 == global::SmartAccount.App._resourceApp.GetString("ShareAsText")))
					{
						ShareTransaction(tran);
					}
					else if ((actionV5 == global::SmartAccount.App._resourceApp.GetString("ShareAsPdf")))
					{
						// A row with a positive Debit becomes a payment voucher; any other row,
						// including one with both amounts zero, becomes a receipt voucher.
						global::SmartAccount.Models.VoucherType voucherType = global::SmartAccount.Models.VoucherType.ReceiptVoucher;
						if ((tran.Debit > decimal.Zero))
						{
							voucherType = global::SmartAccount.Models.VoucherType.PaymentVoucher;
						}
						await Navigation.PushModalAsync(new global::SmartAccount.VoucherPage(voucherType, tran));
					}
				}
				return;
			}
			catch (global::System.Exception )
			{
			}
		}
		async void ShareTransaction(global::SmartAccount.Models.Transaction selected)
		{
			try
			{
				string desc;
				string TranStr = string.Empty;
				// The sign test picks one side: a row with Debit 50 shares the dYou text with 50,
				// and any row with Debit 0 or less shares the dTo text with its Credit amount.
				if ((selected.Debit > decimal.Zero))
				{
					// selected.Currency must be set, or reading Desc throws into the catch, which
					// shows the message.
					TranStr = (global::SmartAccount.App._resourceApp.GetString("dYou") + (string.Format(global::SmartAccount.App.AmtFormat, selected.Debit) + (" " + selected.Currency.Desc)));
				}
				else
				{
					TranStr = (global::SmartAccount.App._resourceApp.GetString("dTo") + (string.Format(global::SmartAccount.App.AmtFormat, selected.Credit) + (" " + selected.Currency.Desc)));
				}
				// The date is written as yyyyMMdd with no separators, followed by the amount text
				// and the note.
				desc = (global::SmartAccount.App._resourceApp.GetString("Date") + " :" + selected.TranDate.ToString("yyyyMMdd") + " /" + TranStr + " / " + global::SmartAccount.App._resourceApp.GetString("Details") + " : " + selected.Note);
				// The IShare implementation is fetched as a shared global instance and given the
				// application name as title, the built text, and null as the third argument.
				await global::Xamarin.Forms.DependencyService.Get<global::SmartAccount.IShare>(global::Xamarin.Forms.DependencyFetchTarget.GlobalInstance).Show(global::SmartAccount.App._resourceApp.GetString("ApplicationName"), desc, null);
			}
			catch (global::System.Exception ex)
			{
				await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert(global::SmartAccount.App._resourceApp.GetString("error"), ex.Message, global::SmartAccount.App._resourceApp.GetString("ok"));
			}
		}
	}
}
