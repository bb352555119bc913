/*
 * Popup page that records one charge amount between two users in a single currency. The
 * constructor starts loading the user records with ids 1 and 2 without awaiting them. OnAppearing
 * awaits those loads and fetches each user's account for the currency id passed to the
 * constructor. Add_Clicked validates the amount, adds it to both account balances, and saves a
 * credit transaction for one user and a matching debit for the other under a shared voucher
 * number. It then notifies listeners and closes the popup. Setting.Settings.Check reads "OK" while
 * the page is showing and "NO" once it saves or disappears.
 */
using Rg.Plugins.Popup.Pages;
using SmartAccount.Models;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChargeTr : PopupPage
    {
        /// <summary>
        /// Starts as the time the page was built, so an untouched date picker leaves both
        /// transactions dated at construction.
        /// </summary>
        private DateTime _TranDate;
        private Transaction _Transaction, _TrTr;
        private Account CurrentAccTR, CurrentAcc;
        private User _TrUser, _User;
        private int _CurrId;
        private string _date;
        /// <summary>
        /// Tasks started in the constructor and awaited in OnAppearing, so the database reads run
        /// while the page is laid out.
        /// </summary>
        private Task<User> _usr, _truser;
        public ChargeTr(int CurrId)
        {
            InitializeComponent();
            // Record 1 becomes _TrUser, who receives the debit entry. Record 2 becomes _User, who
            // receives the credit entry.
            _truser = new SARepository<User>(App.Database).GetWithChildAsync(1);          
            _usr = new SARepository<User>(App.Database).GetWithChildAsync(2);
            _CurrId = CurrId;
            _TranDate = DateTime.Now;
            _date = DateTime.Now.ToString(App.RepTFormat);
        }
        private void Font()
        {
            var deviceFontSize = Sender.Sender.GetScaledFontSize();
            _Note.FontSize = deviceFontSize;
            _DatePicker.FontSize = deviceFontSize;
            _Amnt.FontSize = deviceFontSize;
            btn1.FontSize = deviceFontSize;
            btn2.FontSize = deviceFontSize;
        }
        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                Font();
                Setting.Settings.Check = "OK";
                _Amnt.Focus();
                _User = await (_usr);
                _TrUser = await (_truser);
                // If either user is missing, CurrentAcc and CurrentAccTR stay unassigned. The
                // empty catch below also hides any load error from the user.
                if (_User != null && _TrUser != null)
                {
                    var cr = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == _CurrId && a.UserId == _User.Id);
                    CurrentAcc = cr;
                    var cr2 = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == _CurrId && a.UserId == _TrUser.Id);
                    CurrentAccTR = cr2;
                }
            }
            catch { }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Setting.Settings.Check = "NO";
        }
        private void _DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            _TranDate = e.NewDate;
        }        
        private async void Add_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Arabic-Indic digits are mapped to ASCII before parsing, and the field is
                // rewritten in App.AmtFormat, so every later decimal.Parse reads the formatted
                // text. For example, "١٢" parses as 12 and is then shown in the app's amount
                // format. Text that still fails to parse throws and reaches the catch at the end.
                _Amnt.Text = !string.IsNullOrEmpty(_Amnt.Text) ? string.Format(App.AmtFormat, decimal.Parse(_Amnt.Text.Replace("٠", "0").Replace("١", "1").Replace("٢", "2").Replace("٣", "3").Replace("٤", "4").Replace("٥", "5").Replace("٦", "6").Replace("٧", "7").Replace("٨", "8").Replace("٩", "9"))) : null;
                // Zero is rejected like an empty field, and the method returns before anything is
                // written.
                if (string.IsNullOrEmpty(_Amnt.Text) || decimal.Parse(_Amnt.Text) == decimal.Zero)
                {
                    await DisplayAlert(App._resourceApp.GetString("Amount"), App._resourceApp.GetString("enAmount"), App._resourceApp.GetString("ok"));
                    _Amnt.Focus();
                    return;
                }
                else
                {
                    Setting.Settings.Check = "NO";
                    _Transaction = new Transaction();
                    _TrTr = new Transaction();                    
                    var Curr = await new SARepository<Currency>(App.Database).GetWithChildAsync(_CurrId);
                    if (Curr.Id > 0)
                    {
                        // The stored serial is incremented and saved back before any record is
                        // written. For example, SERNO "41" gives voucher 42 to both transactions.
                        int _VoucherNo = int.Parse(Setting.Settings.SERNO) + 1;
                        Setting.Settings.SERNO = _VoucherNo.ToString();
                        // Both balances grow by the same amount. Only the label color tells the
                        // two sides apart.
                        CurrentAccTR.AccBalance = CurrentAccTR.AccBalance + decimal.Parse(_Amnt.Text);
                        CurrentAccTR.LabelColor = "Red";
                        CurrentAcc.AccBalance = CurrentAcc.AccBalance + decimal.Parse(_Amnt.Text);
                        CurrentAcc.LabelColor = "Green";
                        await new SARepository<Account>(App.Database).UpdateAsync(CurrentAccTR);
                        await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);
                        _Transaction.UserId = _User.Id;
                        _Transaction.CurrencyId = Curr.Id;
                        _Transaction.VoucherNo = _VoucherNo;
                        _Transaction.Debit = decimal.Zero;
                        _Transaction.Credit = decimal.Parse(_Amnt.Text);
                        _Transaction.Note = _Note.Text;                       
                        _Transaction.TranDate = (_TranDate);
                        _Transaction.RealTrDate = DateTime.Now;
                        _TrTr.UserId = _TrUser.Id;
                        _TrTr.CurrencyId = Curr.Id;
                        _TrTr.VoucherNo = _VoucherNo;
                        _TrTr.Debit = decimal.Parse(_Amnt.Text);
                        _TrTr.Credit = decimal.Zero;
                        _TrTr.Note = App._resourceApp.GetString("Credit") + "(" + _User.Name + ")" + _Note.Text;
                        _TrTr.TranDate = (_TranDate);
                        _TrTr.RealTrDate = DateTime.Now;
                        // The credit for _User is saved first, then the debit for _TrUser. Each
                        // .Wait() blocks until its save finishes.
                        new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();
                        new SARepository<Transaction>(App.Database).SaveEntityAsync(_TrTr).Wait();
                        await DisplayAlert(App._resourceApp.GetString("_addBal"), App._resourceApp.GetString("Success"), App._resourceApp.GetString("ok"));
                    }
                }
                // After a save, other screens are notified and the popup closes.
                MessagingCenter.Send(((App)Application.Current), "OnChargeCreated");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
            catch (Exception ex)
            {
                // Any exception shows its message in a dialog, and the popup stays open.
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
    }
}
