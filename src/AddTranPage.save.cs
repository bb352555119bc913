/*
 * Turns the entries on the add-transaction page into saved transactions and updated account
 * balances. DO_OP checks the account name, transaction type and amount, and resolves the chosen
 * user. It then copies the input into a Trprocess and passes it to OnSavedDone, which writes the
 * ledger rows and balances according to pType. Every save takes its voucher number by incrementing
 * Settings.SERNO, and an attached photo and a reminder are keyed to that same next number. The
 * page fields CurrentAcc, CurrentAccTR, _TrUser, transactionList and CurrencyId are read directly
 * by the save path. tr_update and CheckTrBalance recompute stored balances from transaction
 * totals.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using SmartAccount.Setting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace SmartAccount
{

	public partial class AddTranPage : ContentPage
	{
		/// <summary>
		/// Saves one operation described by _trparam. pType 1 moves the amount from CurrentAcc to
		/// the beneficiary's account in the same currency and writes a paired row for each side.
		/// pType 2 credits or debits CurrentAcc and, outside basic mode, mirrors the change on
		/// _TrUser's account. Any other pType writes a single row with From and To set to 3.
		/// Nothing happens when CurrencyId is not positive.
		/// </summary>
		private async void OnSavedDone(Trprocess _trparam, User _CurrUser)
		{
			// Both rows are created fresh on each call, so a row inserted into transactionList by
			// an earlier save is not overwritten by the next one.
			_Transaction = new Transaction();
			_TrTr = new Transaction();
			if (_trparam.pType == 1)
			{
				var BftUser = (User)_trparam.TrTaype;
				if (CurrencyId > 0)
				{
					try
					{
						// The beneficiary's account is the one matching both the selected currency
						// and the beneficiary's user id.
						var xacc = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == CurrencyId && a.UserId == BftUser.Id);

						// check records whether the list already held rows; when it did not, the
						// insert below also rebinds list.ItemsSource so the view shows the newly
						// filled list.
						if (transactionList?.Count != 0)
						{
							check = true;

						}

						// With SERNO "41" this transfer gets voucher 42, SERNO becomes "42", and
						// both rows of the pair share that number. The counter advances before the
						// account updates, so a later failure still uses up the number.
						var _VoucherNo = int.Parse(Settings.SERNO) + 1; Settings.SERNO = _VoucherNo.ToString();
						xacc.AccBalance += decimal.Parse(_trparam._Amnt);
						// A positive balance shows green; zero or negative shows red, so a balance
						// of exactly 0 is red.
						if (xacc.AccBalance > 0)
						{
							xacc.LabelColor = "Green";
						}
						else
						{
							xacc.LabelColor = "Red";
						}
						// The sender's CurrentAcc falls by the amount the beneficiary's account
						// rose: moving 250 takes 1000 to 750 on one side and 0 to 250 on the
						// other.
						CurrentAcc.AccBalance -= decimal.Parse(_trparam._Amnt);
						if (CurrentAcc.AccBalance > 0)
						{
							CurrentAcc.LabelColor = "Green";
						}
						else
						{
							CurrentAcc.LabelColor = "Red";
						}
						await new SARepository<Account>(App.Database).UpdateAsync(xacc);
						await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);
						// The sender's row is a debit pointing To the beneficiary, and the
						// beneficiary's row below is a credit pointing From the sender. Each note
						// has a localized prefix naming the other party.
						_Transaction.UserId = _CurrUser0.Id;
						_Transaction.CurrencyId = CurrencyId;
						_Transaction.VoucherNo = _VoucherNo;
						_Transaction.To = BftUser.Id;
						_Transaction.RealTrDate = DateTime.Now;
						_Transaction.Debit = decimal.Parse(_trparam._Amnt);
						_Transaction.Credit = 0;
						_Transaction.Note = "(" + App._resourceApp.GetString("trTo") + ": " + BftUser.Name + ") " + _trparam._Note;
						_Transaction.TranDate = _trparam._TranDate;

						_TrTr.UserId = BftUser.Id;
						_TrTr.CurrencyId = CurrencyId;
						_TrTr.VoucherNo = _VoucherNo;
						_TrTr.From = _CurrUser0.Id;
						_TrTr.Debit = 0;
						_TrTr.RealTrDate = DateTime.Now;
						_TrTr.Credit = decimal.Parse(_trparam._Amnt);
						_TrTr.Note = "(" + App._resourceApp.GetString("trFrom") + ": " + _CurrUser0.Name + ") " + _trparam._Note;
						_TrTr.TranDate = _trparam._TranDate;

						// Both rows are written after both balances and block until each insert
						// finishes; only the sender's row is added to the visible list.
						new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();
						new SARepository<Transaction>(App.Database).SaveEntityAsync(_TrTr).Wait();

						if (check)
						{
							transactionList.Insert(0, _Transaction);
						}
						else
						{
							transactionList.Insert(0, _Transaction);
							list.ItemsSource = transactionList;
						}

						_trparam = null;
					}
					catch
					{
						// Any failure in the transfer, including a missing beneficiary account or
						// an amount that cannot be parsed, shows a generic localized error rather
						// than the exception text.
						await DisplayAlert(App._resourceApp.GetString("error"), App._resourceApp.GetString("sError"), App._resourceApp.GetString("ok"));
					}
				}
			}
			else
			{
				if (_trparam.pType == 2)
				{
					if (CurrencyId > 0)
					{
						// This local _T hides the page field of the same name that DO_OP reads.
						// Here it only marks that the try failed, so the alert with the
						// exception's message is awaited after the catch.
						var _T = 0;
						Exception ex = null;
						try
						{
							var TrType = (TranType)_trparam.TrTaype;
							// When no type is picked, or its Id is 0, the type with id 1 is loaded
							// and used, blocking on .Result.
							if (TrType == null || TrType.Id == 0)
							{
								TrType = new SARepository<TranType>(App.Database).GetWithChildAsync(1).Result;
							}

							if (transactionList?.Count != 0)
							{
								check = true;
							}

							// radio true is a credit that adds to CurrentAcc; false is a debit
							// that subtracts from it.
							if (_trparam.radio)
							{
								var _VoucherNo = int.Parse(Settings.SERNO) + 1;
								Settings.SERNO = _VoucherNo.ToString();
								CurrentAcc.AccBalance += decimal.Parse(_trparam._Amnt);
								if (CurrentAcc.AccBalance > 0)
								{
									CurrentAcc.LabelColor = "Green";
								}
								else
								{
									CurrentAcc.LabelColor = "Red";
								}
								await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);

								_Transaction.TranTypeId = TrType.Id;
								_Transaction.UserId = _CurrUser0.Id;
								_Transaction.CurrencyId = CurrencyId;
								_Transaction.VoucherNo = _VoucherNo;
								_Transaction.RealTrDate = DateTime.Now;
								_Transaction.Debit = 0;
								_Transaction.Credit = decimal.Parse(_trparam._Amnt);
								_Transaction.Note = _trparam._Note;
								_Transaction.TranDate = _trparam._TranDate;

								new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();

								// Outside basic mode, and only when _TrUser has loaded
								// transactions, CurrentAccTR moves the same way. _TrUser gets an
								// opposite-sided row with the same voucher number, so a credit
								// here becomes a debit there.
								if (!Settings.IsBasic && _TrUser.Transactions != null)
								{
									CurrentAccTR.AccBalance += decimal.Parse(_trparam._Amnt);
									await new SARepository<Account>(App.Database).UpdateAsync(CurrentAccTR);

									_TrTr.TranTypeId = TrType.Id;
									_TrTr.UserId = _TrUser.Id;
									_TrTr.CurrencyId = CurrencyId;
									_TrTr.VoucherNo = _VoucherNo;
									_TrTr.RealTrDate = DateTime.Now;
									_TrTr.Debit = decimal.Parse(_trparam._Amnt);
									_TrTr.Credit = 0;
									_TrTr.Note = App._resourceApp.GetString("Adding") + "(" + _CurrUser0.Name + ")" + _trparam._Note;
									_TrTr.TranDate = _trparam._TranDate;

									new SARepository<Transaction>(App.Database).SaveEntityAsync(_TrTr).Wait();
								}

								if (check)
								{
									transactionList.Insert(0, _Transaction);
								}
								else
								{
									transactionList.Insert(0, _Transaction);
									list.ItemsSource = transactionList;
								}
							}
							else
							{
								var _VoucherNo = int.Parse(Settings.SERNO) + 1;
								Settings.SERNO = _VoucherNo.ToString();
								CurrentAcc.AccBalance -= decimal.Parse(_trparam._Amnt);
								if (CurrentAcc.AccBalance > 0)
								{
									CurrentAcc.LabelColor = "Green";
								}
								else
								{
									CurrentAcc.LabelColor = "Red";
								}
								await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);

								_Transaction.TranTypeId = TrType.Id;
								_Transaction.UserId = _CurrUser0.Id;
								_Transaction.CurrencyId = CurrencyId;
								_Transaction.VoucherNo = _VoucherNo;
								_Transaction.RealTrDate = DateTime.Now;
								_Transaction.Debit = decimal.Parse(_trparam._Amnt);
								_Transaction.Credit = 0;
								_Transaction.Note = _trparam._Note;
								_Transaction.TranDate = _trparam._TranDate;

								new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();

								if (check)
								{
									transactionList.Insert(0, _Transaction);
								}
								else
								{
									transactionList.Insert(0, _Transaction);
									list.ItemsSource = transactionList;
								}

								// The mirror of a debit is a credit on _TrUser's row, prefixed
								// with the Dissc resource text. It is written after the current
								// user's row is already in the list.
								if (!Settings.IsBasic && _TrUser.Transactions != null)
								{
									CurrentAccTR.AccBalance -= decimal.Parse(_trparam._Amnt);
									await new SARepository<Account>(App.Database).UpdateAsync(CurrentAccTR);

									_TrTr.TranTypeId = TrType.Id;
									_TrTr.UserId = _TrUser.Id;
									_TrTr.CurrencyId = CurrencyId;
									_TrTr.VoucherNo = _VoucherNo;
									_TrTr.Debit = 0;
									_TrTr.RealTrDate = DateTime.Now;
									_TrTr.Credit = decimal.Parse(_trparam._Amnt);
									_TrTr.Note = App._resourceApp.GetString("Dissc") + "(" + _CurrUser0.Name + ")" + _trparam._Note;
									_TrTr.TranDate = _trparam._TranDate;

									new SARepository<Transaction>(App.Database).SaveEntityAsync(_TrTr).Wait();
								}
							}

							_trparam = null;
						}
						catch (Exception x)
						{
							_T = 1;
							ex = x;
						}

						if (_T == 1)
						{
							await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
						}
					}
				}
				else
				{
					// For any other pType the type is resolved before the currency check and
					// outside the try, so a failure here does not reach the alert below.
					var TrType = (TranType)_trparam.TrTaype;
					if (TrType == null || TrType.Id == 0)
					{
						TrType = new SARepository<TranType>(App.Database).GetWithChildAsync(1).Result;
					}

					if (CurrencyId > 0)
					{
						var _T = 0;
						Exception ex = null;
						try
						{
							if (transactionList?.Count != 0)
							{
								check = true;
							}

							if (_trparam.radio)
							{
								var _VoucherNo = int.Parse(Settings.SERNO) + 1;
								Settings.SERNO = _VoucherNo.ToString();
								CurrentAcc.AccBalance += decimal.Parse(_trparam._Amnt);
								if (CurrentAcc.AccBalance > 0)
								{
									CurrentAcc.LabelColor = "Green";
								}
								else
								{
									CurrentAcc.LabelColor = "Red";
								}
								await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);

								_Transaction.TranTypeId = TrType.Id;
								_Transaction.UserId = _CurrUser0.Id;
								_Transaction.CurrencyId = CurrencyId;
								_Transaction.VoucherNo = _VoucherNo;
								_Transaction.RealTrDate = DateTime.Now;
								// These rows name no other user: From and To are both 3, and the
								// note starts with the noCash resource text and a '#'. No mirror
								// row is written and no second account is touched.
								_Transaction.From = 3;
								_Transaction.To = 3;
								_Transaction.Debit = 0;
								_Transaction.Credit = decimal.Parse(_trparam._Amnt);
								_Transaction.Note = App._resourceApp.GetString("noCash") + "#" + _trparam._Note;
								_Transaction.TranDate = _trparam._TranDate;

								new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();

								if (check)
								{
									transactionList.Insert(0, _Transaction);
								}
								else
								{
									transactionList.Insert(0, _Transaction);
									list.ItemsSource = transactionList;
								}
							}
							else
							{
								var _VoucherNo = int.Parse(Settings.SERNO) + 1;
								Settings.SERNO = _VoucherNo.ToString();
								CurrentAcc.AccBalance -= decimal.Parse(_trparam._Amnt);
								if (CurrentAcc.AccBalance > 0)
								{
									CurrentAcc.LabelColor = "Green";
								}
								else
								{
									CurrentAcc.LabelColor = "Red";
								}
								await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);
								_Transaction.TranTypeId = TrType.Id;
								_Transaction.UserId = _CurrUser0.Id;
								_Transaction.CurrencyId = CurrencyId;
								_Transaction.VoucherNo = _VoucherNo;
								_Transaction.RealTrDate = DateTime.Now;
								_Transaction.From = 3;
								_Transaction.To = 3;
								_Transaction.Debit = decimal.Parse(_trparam._Amnt);
								_Transaction.Credit = 0;
								_Transaction.Note = App._resourceApp.GetString("noCash") + "#" + _trparam._Note;
								_Transaction.TranDate = _trparam._TranDate;

								new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();

								if (check)
								{
									transactionList.Insert(0, _Transaction);
								}
								else
								{
									transactionList.Insert(0, _Transaction);
									list.ItemsSource = transactionList;
								}
							}
							_trparam = null;
						}
						catch (Exception x)
						{
							_T = 1;
							ex = x;
						}

						if (_T == 1)
						{
							await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
						}
					}
				}
			}
		}

		/// <summary>
		/// Reloads every user and binds the account list to those whose Id is neither 1 nor 2 and
		/// whose Owner is 0; a null result leaves the current binding as it is.
		/// </summary>
		private async Task UpdateUlist()
		{
			_CurrUser0List = await new SARepository<User>(App.Database).GetAllAsync();

			if (_CurrUser0List != null)
			{
				_ListView.ItemsSource = _CurrUser0List.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0);
			}
		}

		/// <summary>
		/// Checks the form and starts a save, in this order: account name, user resolution
		/// (offering to create a missing account), transaction type, a non-zero amount, then the
		/// balance check outside basic mode.
		/// </summary>
		private async void DO_OP()
		{
			try
			{
				if (string.IsNullOrEmpty(AccName))
				{
					await DisplayAlert(App._resourceApp.GetString("accName"), App._resourceApp.GetString("noteAcc"), App._resourceApp.GetString("ok"));
					AccNameList.Focus();
					return;
				}

				// The account picked from the list is kept while its name is the one in the field, so
				// two accounts of one name stay apart. Otherwise the lookup is a case-insensitive
				// exact match, as in pickOfTrType_SelectedIndexChanged.
				var CurrUser0 = _CurrUser0?.Name.ToLower() == AccName.ToLower() ? _CurrUser0 : await new SARepository<User>(App.Database).GetAsync(a => a.Name.ToLower() == AccName.ToLower());
				_CurrUser0 = CurrUser0;

				// When no user has the typed name, creating one is offered; declining ends the
				// operation.
				if (_CurrUser0 == null)
				{
					if (await DisplayAlert(App._resourceApp.GetString("accName"), App._resourceApp.GetString("Adding") + " " + App._resourceApp.GetString("accName") + ": " + AccName, App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO")))
					{
						AddAccount addAccount = new AddAccount(AccName);

						// After the AddAccount popup closes, the name is looked up again. If the
						// account now exists, the account list is refreshed and DO_OP runs again
						// from the top, so the save continues with the new user.
						addAccount.Disappearing += async (s, e) =>
						{
							var CurrUser0 = await new SARepository<User>(App.Database).GetAsync(a => a.Name.ToLower() == AccName.ToLower());
							_CurrUser0 = CurrUser0;

							if (_CurrUser0 != null)
							{
								await UpdateUlist();
								DO_OP();
							}
						};

						await PopupNavigation.Instance.PushAsync(addAccount, true);
					}
					else
					{
						return;
					}
				}

				// PushAsync returns once the popup is shown, so _CurrUser0 is still null while it
				// is open and the method returns here, leaving the save to the Disappearing
				// handler.
				if (_CurrUser0 == null)
				{
					return;
				}

				var _CurrUser = await new SARepository<User>(App.Database).GetWithChildAsync(_CurrUser0.Id);
				if (_CurrUser != null)
				{
					// The currency entry for CurrencyId comes from _AccTapeList and is null when
					// none matches.
					var Cxt = _AccTapeList.Where(a => a.Id == CurrencyId).FirstOrDefault();

					var y = await _Calc.OperationViewModel.CheckAccount(Cxt, _CurrUser, 0);

					await updateInfo();
					updateList(_CurrUser);
					// A null note becomes a single space, so the concatenations and the Properties
					// key below never see null.
					_Note.Text = _Note.Text ?? " ";
					// The note text is stored in Application.Current.Properties under itself as
					// the key.
					Application.Current.Properties[_Note.Text] = _Note.Text;
					// The code maps Arabic-Indic digits to ASCII digits before parsing, then
					// rewrites the amount with App.AmtFormat: typing "١٢٥" yields 125 formatted by
					// that pattern. An empty field stays null, which the amount check below
					// rejects.
					_Amnt.Text = (string.IsNullOrEmpty(_Amnt.Text)) ? null : string.Format(App.AmtFormat, decimal.Parse(_Amnt.Text.Replace("٠", "0").Replace("١", "1").Replace("٢", "2").Replace("٣", "3").Replace("٤", "4").Replace("٥", "5").Replace("٦", "6").Replace("٧", "7").Replace("٨", "8").Replace("٩", "9")));
					if (pickOfTrType.SelectedIndex == -1)
					{
						await DisplayAlert(App._resourceApp.GetString("trType"), App._resourceApp.GetString("trType"), App._resourceApp.GetString("ok"));
						return;
					}

					// Zero amounts are refused as well as empty ones.
					if (string.IsNullOrEmpty(_Amnt.Text) || decimal.Parse(_Amnt.Text) == 0)
					{
						await DisplayAlert(App._resourceApp.GetString("Amount"), App._resourceApp.GetString("enAmount"), App._resourceApp.GetString("ok"));
						_Amnt.Focus();
						return;
					}

					_isBusy.IsRunning = true;
					_isBusy.IsVisible = true;

					// Basic mode skips the balance check and always saves as pType 2, which writes
					// no mirror row in this mode.
					if (Settings.IsBasic)
					{
						// xf is the reminder's note: the transaction note followed by the
						// localized Credit or Debit label and the amount.
						string xf = (radio) ? _Note.Text + "(" + App._resourceApp.GetString("Credit") + " : " + _Amnt.Text + ")" : _Note.Text + "(" + App._resourceApp.GetString("Debit") + " : " + _Amnt.Text + ")";

						trprocess = null;
						if (getReminder != null)
						{
							// A reminder chosen through Reminder_Clicked is stored with its VNO as
							// Id; on iOS the platform helper is called afterwards.
							await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder() { Id = getReminder.VNO, Date = getReminder._TranDate, Note = xf, AccName = AccName });
							if (Device.RuntimePlatform == "iOS")
							{
								DependencyService.Get<ISALocHelper>().TReminder();
							}
						}
						// The input is copied into a Trprocess, so Clear() below can empty the
						// fields while OnSavedDone keeps saving from the copy.
						trprocess = new Trprocess() { _Amnt = _Amnt.Text, pType = 2, TrTaype = TrType, radio = radio, _TranDate = _TranDate, _Note = _Note.Text };

						_TranDate = DateTime.Now;
						_DatePicker.Date = DateTime.Now;

						// An attached photo is copied to a file named after the voucher number the
						// save will take: with SERNO "41" it becomes "42.jpg", matching voucher 42
						// in OnSavedDone. This has to run before OnSavedDone increments SERNO. An
						// existing file of that name is replaced, and the source file is deleted.
						if (file != null)
						{
							var xPath = DependencyService.Get<ISALocHelper>().GetPath((int.Parse(Settings.SERNO) + 1) + ".jpg");
							if (File.Exists(xPath))
							{
								File.Delete(xPath);
							}

							var bytes = File.ReadAllBytes(file.Path);

							File.WriteAllBytes(xPath, bytes);
							File.Delete(file.Path);
						}

						// OnSavedDone is async void and is not awaited, so Clear and the
						// busy-indicator reset run once it reaches its first await, not after all
						// its rows are stored.
						OnSavedDone(trprocess, _CurrUser);
						Clear();
					}
					else
					{
						// Outside basic mode a debit may not exceed _AccBalance unless the page
						// field _T is 3. With a balance of 100, debiting 150 gives -50 and is
						// refused, while credits always pass this check.
						if ((_AccBalance - decimal.Parse(_Amnt.Text)) < 0 && !radio && _T != 3)
						{
							await DisplayAlert(App._resourceApp.GetString("Bal"), App._resourceApp.GetString("Boxbal"), App._resourceApp.GetString("ok"));
							_isBusy.IsRunning = false;
							_isBusy.IsVisible = false;
							return;
						}
						try
						{
							string xf = (radio) ? _Note.Text + "(" + App._resourceApp.GetString("Credit") + " : " + _Amnt.Text + ")" : _Note.Text + "(" + App._resourceApp.GetString("Debit") + " : " + _Amnt.Text + ")";

							if (getReminder != null)
							{
								await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder() { Id = getReminder.VNO, Date = getReminder._TranDate, Note = xf, AccName = AccName });
								if (Device.RuntimePlatform == "iOS")
								{
									DependencyService.Get<ISALocHelper>().TReminder();
								}
							}

							trprocess = null;
							// Here pType comes from the page field _T, so this path can lead to
							// the transfer branch (1), the plain branch (2) or the From/To 3
							// branch of OnSavedDone.
							trprocess = new Trprocess() { _Amnt = _Amnt.Text, pType = _T, TrTaype = TrType, radio = radio, _TranDate = _TranDate, _Note = _Note.Text };

							_TranDate = DateTime.Now;
							_DatePicker.Date = DateTime.Now;

							if (file != null)
							{
								var xPath = DependencyService.Get<ISALocHelper>().GetPath((int.Parse(Settings.SERNO) + 1) + ".jpg");
								if (File.Exists(xPath))
								{
									File.Delete(xPath);
								}

								var bytes = File.ReadAllBytes(file.Path);

								File.WriteAllBytes(xPath, bytes);
								File.Delete(file.Path);
							}

							OnSavedDone(trprocess, _CurrUser);
							Clear();
						}
						catch (Exception ex)
						{
							_isBusy.IsRunning = false;
							_isBusy.IsVisible = false;
							await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
						}
					}
				}

				_isBusy.IsRunning = false;
				_isBusy.IsVisible = false;
			}
			catch (Exception ex)
			{
				_isBusy.IsRunning = false;
				_isBusy.IsVisible = false;
				await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
			}
			finally
			{
				// App.isRunning is reset on every exit, including early returns and errors.
				App.isRunning = false;
			}
		}

		/// <summary>
		/// Resets the inputs after a save. The pending reminder and photo are dropped so they are
		/// not attached to the next transaction; the type and date are left as they are.
		/// </summary>
		void Clear()
		{

			_Amnt.Text = string.Empty;
			_Note.Text = string.Empty;
			getReminder = null;
			file = null;
		}

		private void GetTRtype_Clicked(object sender, EventArgs e)
		{
			pickOfTrType.Focus();
		}

		/// <summary>
		/// isRunning blocks a second tap while the popup is being pushed. It is released once
		/// PushAsync completes, not when the popup closes, and any earlier reminder is discarded
		/// first.
		/// </summary>
		private async void Reminder_Clicked(object sender, EventArgs e)
		{
			if (isRunning)
			{
				return;
			}
			isRunning = true;
			getReminder = null;

			// The reminder page receives the same next number that the following save will take
			// from SERNO.
			var get = new ReminderPage((int.Parse(Settings.SERNO) + 1));
			get.SavedSucceeded += _GetReminder;
			await PopupNavigation.Instance.PushAsync(get, true);
			isRunning = false;
		}

		/// <summary>
		/// Applies the picked type: shows its name on the button and saves the picked index as a
		/// string in Settings.DefTRTYPE. If an account name is typed, the user is looked up again
		/// on the main thread. Lookup errors are ignored and leave _CurrUser0 unchanged.
		/// </summary>
		private void pickOfTrType_SelectedIndexChanged(object sender, EventArgs e)
		{
			var picker = sender as Picker;
			TrType = picker.SelectedItem as TranType;

			GetTRtype.Text = TrType.Tran_Type;
			Settings.DefTRTYPE = pickOfTrType.SelectedIndex.ToString();

			if (!string.IsNullOrEmpty(AccName))
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					try
					{
						var CurrUser0 = await new SARepository<User>(App.Database).GetAsync(a => a.Name.ToLower() == AccName.ToLower());
						_CurrUser0 = CurrUser0;
					}
					catch { }
				});
			}
		}

		/// <summary>
		/// Recomputes CurrentAcc's balance as total credits minus total debits of the loaded
		/// transactionList. Credits of 500 and debits of 200 give 300, which is stored only when it
		/// differs. An empty list changes nothing, and any error is swallowed.
		/// </summary>
		private async void tr_update()
		{
			try
			{
				decimal AmountBalance = 0;
				if (transactionList.Count != 0)
				{
					list.ItemsSource = transactionList;
					AmountBalance = transactionList.Sum(item => item.Credit) - transactionList.Sum(item => item.Debit);
					if (AmountBalance != CurrentAcc.AccBalance)
					{
						CurrentAcc.AccBalance = AmountBalance;
						if (CurrentAcc.AccBalance > 0)
						{
							CurrentAcc.LabelColor = "Green";
						}
						else
						{
							CurrentAcc.LabelColor = "Red";
						}
						await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Recomputes the counter-party account's balance from every stored transaction of _TrUser
		/// in acc's currency. It is written only when the value changed.
		/// </summary>
		private async void CheckTrBalance(Account acc)
		{
			List<Transaction> x = await new SARepository<Transaction>(App.Database).GetALLWhereAsync(t => t.CurrencyId == acc.CurrencyId && t.UserId == _TrUser.Id);
			// The sign is the reverse of tr_update, debits minus credits: credits of 300 and
			// debits of 500 give 200.
			decimal TrAmnt = (-1) * (x.Sum(item => item.Credit) - x.Sum(item => item.Debit));
			if (TrAmnt != acc.AccBalance)
			{
				acc.AccBalance = TrAmnt;
				await new SARepository<Account>(App.Database).UpdateAsync(acc);
			}
		}
	}
}
