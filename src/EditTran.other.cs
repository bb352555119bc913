/*
 * Saves edits to an existing transaction TR or deletes it, keeping the stored balance of _Account
 * and, outside the basic mode, of _TrAccount in step with its amounts. Update fills TR from the
 * entries and moves both balances before saving. Delete undoes TR's effect on both balances,
 * removes reminders with its voucher number and its picture file, then saves. Both rely on TR,
 * _Account, _TrAccount and TrType or _TrType being set beforehand.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using SmartAccount.Call;
using SmartAccount.Models;
using SmartAccount.Sender;
using SmartAccount.Setting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    // Written for another data model; left out of the build (see README).
    public partial class EditTran
    {
        async void Update_Clicked(object sender, EventArgs e)
        {

            // A null note becomes "-", so the Replace below never runs on null.
            if (_Note.Text == null)
                _Note.Text = "-";
            // Every "/" in the note becomes TR.TransRef, and the type button's text is prefixed:
            // type "Sale", note "a/b" and TransRef "R7" give "Sale-aR7b".
            string tex = GetTRtype.Text + "-" + _Note.Text.Replace("/", TR.TransRef);
            if (_AmntC.IsEnabled)
            {
                // TrType is used when set, and _TrType only when TrType is null.
                TR.TranTypeId = (TrType ?? _TrType).Id;
                // decimal.Parse throws on null or non-numeric text.
                TR.Credit = decimal.Parse(_AmntC.Text);
                if (!Settings.IsBasic)
                {
                    // A credit is taken from _TrAccount only when its balance covers it: a balance
                    // of 100 and a credit of 40 leave 60, while a credit of 150 goes to the
                    // confirmation instead.
                    if (_TrAccount.Balance >= _AmntC.Text.ToDecimal())
                    {
                        _TrAccount.Balance = _TrAccount.Balance - (_AmntC.Text.ToDecimal());
                    }
                    else
                    {
                        // SaveTran(true) runs only if the user confirms, and in either case the
                        // method returns before the note, the date and _Account are updated.
                        bool a = await Application.Current.MainPage.DisplayAlert(Sender.Sender._resourceApp.GetString("Conf"), Sender.Sender._resourceApp.GetString("NoBalSav"), Sender.Sender._resourceApp.GetString("ok"), Sender.Sender._resourceApp.GetString("cancel"));
                        if (a)
                        {
                            SaveTran(true);
                        }
                        return;
                    }
                }
            }
            else
            {
                TR.TranTypeId = (TrType ?? _TrType).Id;
                TR.Debit = decimal.Parse(_AmntD.Text);
                // A debit is added to _TrAccount without any balance check.
                if (!Settings.IsBasic)
                    _TrAccount.Balance = _TrAccount.Balance + (_AmntD.Text.ToDecimal());
            }
            TR.Note = tex;
            // _Account moves by TR's debit minus its credit, so a debit of 50 with a credit of 0
            // raises it by 50.
            _Account.Balance = _Account.Balance + TR.Debit - TR.Credit;
            TR.TranDate = _TranDate;
            Get_PIC();
            SaveTran(false);
            _Note.Text = "";
        }
        async void Delete_Clicked(object sender, EventArgs e)
        {
            // The dialog returns true for the "Del" button, so nothing changes unless the user
            // confirms.
            var result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Conf"), App._resourceApp.GetString("Wish"), App._resourceApp.GetString("Del"), App._resourceApp.GetString("cancel"));
            if (result)
            {
                // This is set before any change, so it stays "Ok" even when a later step fails or
                // returns.
                deleted = "Ok";
                // Any exception from the steps below is shown in an alert instead of escaping the
                // async void handler.
                try
                {
                    // Undoes TR's effect on _Account, the reverse of Update's step, so a debit of
                    // 50 lowers the balance by 50.
                    _Account.Balance = _Account.Balance - TR.Debit + TR.Credit;
                    if (!Settings.IsBasic)
                    {
                        if (TR.Debit != 0)
                        {
                            // A debit is taken back from _TrAccount only if its balance covers it;
                            // otherwise an error shows and the method returns before any record is
                            // deleted.
                            if (_TrAccount.Balance >= TR.Debit)
                            {
                                _TrAccount.Balance = _TrAccount.Balance - TR.Debit;
                            }
                            else { await Application.Current.MainPage.DisplayAlert(Sender.Sender._resourceApp.GetString("error"), Sender.Sender._resourceApp.GetString("NoBalDel"), Sender.Sender._resourceApp.GetString("ok")); return; }
                        }
                        else
                            _TrAccount.Balance = _TrAccount.Balance + TR.Credit;
                        // Matches reminders with TR's voucher number and CurrId, and a voucher
                        // number of zero or less matches none.
                        var _Tran = await new SARepository<Reminder>(App.Database).GetAllAsync(a => a.VoucherNo > 0 && a.VoucherNo == TR.VoucherNo && a.CurrId == CurrId);
                        // Each Wait blocks until its update or delete finishes, so these steps run
                        // one after another in this order.
                        new SARepository<Account>(App.Database).UpdateAsync(_TrAccount).Wait();
                        foreach (Reminder r in _Tran)
                            new SARepository<Reminder>(App.Database).DeleteAsync(r).Wait();
                    }
                    if (TR != null)
                        new SARepository<Transaction>(App.Database).DeleteWithChildAsync(TR).Wait();
                    new SARepository<Account>(App.Database).UpdateAsync(_Account).Wait();
                    // The picture is stored under the voucher number, so voucher 12 gives "12.jpg"
                    // at the path that ISALocHelper returns.
                    string Path = DependencyService.Get<ISALocHelper>().GetPath(TR.VoucherNo.ToString() + ".jpg");
                    if (File.Exists(Path)) File.Delete(Path);
                    SaveTran(false);
                    // The second SaveTran(true) runs only when getReminder is set.
                    if (getReminder != null) SaveTran(true);
                }
                catch (Exception ex) { await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok")); }
            }

        }
    }
}
