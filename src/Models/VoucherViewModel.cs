/*
 * Turns a stored transaction into a Voucher (payment, receipt, sales or purchase) and hands it to
 * the platform IFontPath service, either to share or as a PDF. The constructor fills the title,
 * beneficiary label, note and accountant from saved settings or localized defaults. It then posts
 * LoadItems to the main thread to load the currency, due date and shortcut list for the
 * transaction. Before any output, Init writes edited labels back to settings, saves the
 * transaction and any reminder, and builds the Voucher in Item, which Share and PdfShare pass on.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using SmartAccount.Sender;
using SmartAccount.Call;
using System.Linq.Expressions;
using SmartAccount._Calc;
using SmartAccount.Setting;

namespace SmartAccount.Models
{
    public class VoucherViewModel : ViewModelBase
    {
        private Voucher Item;
        private string dueDate;
        private string currentCurrency;
        private Transaction transaction;
        private string amount;
        private string bnft;
        private string snote;
        private string accountant;
        private string datePlaceholder;
        /// <summary>
        /// Kept for WriteNote, so edits are saved under the settings of the type the view was
        /// opened with.
        /// </summary>
        private readonly VoucherType CurrentVoucherType;

                       public ObservableCollection<FTxtEnterd> FEList { get; set; }
        
        public ICommand LoadItems { get; }
        public ICommand ShareTransaction { get; }
        public ICommand PdfCommand { get; }
        public string DueDate { get => dueDate; set => SetProperty(ref dueDate, value); }
        public string CurrentCurrency { get => currentCurrency; set => SetProperty(ref currentCurrency, value); }
        public ReminderPage GetReminder { get; set; }
        public Transaction Transaction { get => transaction; set => SetProperty(ref transaction, value); }
        public string Title { get; set; }
        public string Amount { get => amount; set => SetProperty(ref amount, value); }
        public string BNFT { get => bnft; set => SetProperty(ref bnft, value); }
        public string Note { get => snote; set => SetProperty(ref snote, value); }
        public string Accountant { get => accountant; set => SetProperty(ref accountant, value); }
        public string DatePlaceholder { get => datePlaceholder; set => SetProperty(ref datePlaceholder, value); }

        /// <summary>
        /// A null tran leaves the voucher empty: GetItems returns without loading, so Transaction
        /// stays null and Init later fails and returns false.
        /// </summary>
        public VoucherViewModel(VoucherType voucherType, Transaction tran = null)
        {

            try
            {
                
                // SetTitle also sets Accountant, BNFT and Note as side effects, so it must run
                // before anything reads them.
                Title = SetTitle(voucherType);
                
                CurrentVoucherType = voucherType;
                
                
                
                
                DatePlaceholder = DateTime.Now.ToString("yyyy/MM/dd");
                FEList = new ObservableCollection<FTxtEnterd>();
                LoadItems = new Command(async () =>
                {
                    await GetItems(tran);
                });
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadItems.Execute(null);
                });

                
                ShareTransaction = new Command(async () =>
                                {
                                    await Share();
                                    });
                PdfCommand = new Command(async () =>
                {
                    await PdfShare();
                });
            }
            catch
            {
                
            }

        }

        /// <summary>
        /// Each type uses a saved custom value when one exists, otherwise a localized default. The
        /// invoice types always use the defaults for title and BNFT but still take a saved note.
        /// Cancel and unknown types give an empty title and leave BNFT and Note unset.
        /// </summary>
        string SetTitle(VoucherType voucherType)
        {

            Accountant = string.IsNullOrEmpty(Settings.Accountant) ? App._resourceApp.GetString("Accountant") : Settings.Accountant;
            string t = string.Empty;
            switch (voucherType)
            {
                case VoucherType.PaymentVoucher:
                    t = string.IsNullOrEmpty(Settings.DebitTitle) ? App._resourceApp.GetString("PaymentVoucher") : Settings.DebitTitle;
                    BNFT = string.IsNullOrEmpty(Settings.BnftDebit) ? App._resourceApp.GetString("Payto") : Settings.BnftDebit;
                    Note = Settings.NoteP;
                    break;
                case VoucherType.PurchaseInvoice:
                    t = App._resourceApp.GetString("PurchaseInvoice");
                    Note = Settings.NotePU;
                    BNFT = App._resourceApp.GetString("From");
                    break;
                case VoucherType.ReceiptVoucher:
                    t = string.IsNullOrEmpty(Settings.CreditTitle) ? App._resourceApp.GetString("CASH") : Settings.CreditTitle;
                    BNFT = string.IsNullOrEmpty(Settings.BnftCredit) ? App._resourceApp.GetString("ReceivedFrom") : Settings.BnftCredit;
                    Note = Settings.NoteC;
                    break;
                case VoucherType.SalesInvoice:
                    t = App._resourceApp.GetString("Bill");
                    Note = Settings.NoteB;
                    BNFT = App._resourceApp.GetString("BillTo");
                    break;
                case VoucherType.Cancel:
                    
                    break;

                default:
                    t = string.Empty;
                    break;
            }
            return t;
        }

        /// <summary>
        /// Reverses SetTitle. Titles and BNFT are stored only when they differ from the localized
        /// default, so unchanged labels keep following the app language, while notes are always
        /// stored, even when empty. The accountant name is stored the same way for every type.
        /// </summary>
        void WriteNote(VoucherType CurrentVoucherType)
        {
            if(Accountant!=App._resourceApp.GetString("Accountant"))
            {
                Settings.Accountant = Accountant;
            }
            switch (CurrentVoucherType)
            {
                case VoucherType.PaymentVoucher:
                    if(Title!= App._resourceApp.GetString("PaymentVoucher"))
                    {
                       Settings.DebitTitle = Title;
                    }
                    if(BNFT!= App._resourceApp.GetString("Payto"))
                    {
                        Settings.BnftDebit = BNFT;
                    }
                    
                    
                    Settings.NoteP = Note;
                    break;
                case VoucherType.PurchaseInvoice:
                    Settings.NotePU = Note;
                    break;
                case VoucherType.ReceiptVoucher:
                    if (Title != App._resourceApp.GetString("CASH"))
                    {
                        Settings.CreditTitle = Title;
                    }
                    if (BNFT != App._resourceApp.GetString("ReceivedFrom"))
                    {
                        Settings.BnftCredit = BNFT;
                    }
                
                    Settings.NoteC = Note;
                    break;
                case VoucherType.SalesInvoice:
                    Settings.NoteB = Note;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Appends every stored shortcut to FEList without clearing it first, so a second load
        /// lists them twice.
        /// </summary>
        private async Task GetDic()
        {
            SARepository<FTxtEnterd> repo = new SARepository<FTxtEnterd>(App.Database);
            var result = await repo.GetAllAsync();

            if (result != null && result.Any())
                {
                foreach (var item in result)
                {
                    FEList.Add(item);
                }

                
                }
           
        }


        /// <summary>
        /// Fills gaps in the transaction before it is shown: the customer name from its User, DocNo
        /// from VoucherNo when DocNo is 0 or less, and the details from Note. Amount shows Debit
        /// when it is above 0, otherwise Credit; for example, debit 0 and credit 50 shows 50 in
        /// App.AmtFormat.
        /// </summary>
        private async Task GetItems(Transaction tran)
        {
            try
            {
                if (tran == null)
                {
                    return;
                }

                IsBusy = true;
                var currency = await new SARepository<Currency>(App.Database).GetAsync(c => c.Id == tran.CurrencyId);
                CurrentCurrency = currency?.Desc;

                tran.CustName = tran.CustName ?? (await new SARepository<User>(App.Database).GetAsync(u => u.Id == tran.UserId))?.Name;
                tran.DocNo = tran.DocNo > 0 ? tran.DocNo : tran.VoucherNo;
                tran.VoucherDetails = tran.VoucherDetails ?? tran.Note;
                Amount = tran.Debit > 0 ? string.Format(App.AmtFormat, tran.Debit) : string.Format(App.AmtFormat, tran.Credit);
                Transaction = tran;
                // Reminders are keyed by Id, and here the transaction's VoucherNo is used as that
                // key.
                await GetDueDate(tran.VoucherNo);
                await GetDic();

            }
            catch (Exception ex)
            {
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
            IsBusy = false;
        }

        /// <summary>
        /// Shows the reminder date only when it is today or later; a past or missing reminder
        /// leaves DueDate as it was. Dates are compared without the time of day.
        /// </summary>
        private async Task GetDueDate(int id)
        {
            var result = await new SARepository<TReminder>(App.Database).GetAsync(r => r.Id == id);
            if (result != null)
            {
                if (DateTime.Compare(result.Date.Date, DateTime.Now.Date) >= 0)
                {
                    DueDate = result.Date.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                }

            }
        }

        /// <summary>
        /// Does nothing unless a ReminderPage was assigned to GetReminder. The reminder takes its
        /// id and date from that page and its note and name from the current Transaction; on iOS it
        /// also calls the platform TReminder helper.
        /// </summary>
        private async Task NewReminder()
        {
            if (GetReminder != null)
            {
                await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder
                {
                    Id = GetReminder.VNO,
                    Date = GetReminder._TranDate,
                    Note = this.Transaction.Note,
                    AccName = this.Transaction.CustName

                });
                if (Device.RuntimePlatform == Device.iOS)
                {
                    DependencyService.Get<ISALocHelper>().TReminder();
                }
            }

        }

        /// <summary>
        /// Clears ReportFileName first, so a cancelled prompt leaves no name from an earlier
        /// export. The name defaults to the customer name and is turned into a .pdf name, and
        /// errors are swallowed without a message.
        /// </summary>
        private async Task Share()
        {
            try
            {
                App.ReportFileName = string.Empty;

                string filename = await Application.Current.MainPage.DisplayPromptAsync(App._resourceApp.GetString("Name"), App._resourceApp.GetString("FileName"),"OK","Cancel",null,-1, null, this.Transaction.CustName);
                if (filename == null)
                    return;
                App.ReportFileName = HelpClass.GetFileName(filename, "pdf");
                if (await Init())
                {
                    DependencyService.Get<IFontPath>().Voucher(Item, true);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs before every output. It saves edited labels, fills a missing customer name, updates
        /// the transaction, saves any reminder, and then copies the current field values into Item.
        /// Any failure returns false so callers skip the output, and Item keeps its previous value.
        /// </summary>
        private async Task<bool> Init()
        {
            try
            {
                WriteNote(CurrentVoucherType);
                if (string.IsNullOrEmpty(Transaction.CustName))
                {
                    Transaction.CustName = (await new SARepository<User>(App.Database).GetAsync(u => u.Id == Transaction.UserId))?.Name;

                }
                await new SARepository<Transaction>(App.Database).UpdateAsync(Transaction).ConfigureAwait(false);
                await NewReminder().ConfigureAwait(false);
                // Company details are read from the Company_INFO row with Id 1.
                var info = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);
                Item = new Voucher
                {
                    Info = info,

                    Title = Title,
                    TranDate = Transaction.TranDate.ToString("yyyy/MM/dd"),
                    DocNumber = Transaction.DocNo.ToString(),
                    DueDate = DueDate,
                    BNFT = BNFT,
                    CustName = Transaction.CustName,
                    Amount = Amount,
                    CheckTransNo = Transaction.ChequeNo,
                    VoucherDetails = transaction.VoucherDetails,
                    Accountant = Accountant,
                    Note = Note,
                    Currency = CurrentCurrency
                };
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike Share, this clears ReportFileName after Init, passes false to Voucher, and
        /// reports errors in an alert instead of swallowing them.
        /// </summary>
        private async Task PdfShare()
        {
            try
            {
                IsBusy = true;
                if (await Init())
                {
                    App.ReportFileName = string.Empty;
                    DependencyService.Get<IFontPath>().Voucher(Item, false);
                }
                IsBusy = false;
            }
            catch ( Exception ex)
            {
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }


    }
}
