/*
 * Imports transaction rows from a spreadsheet and matches each row's phone to stored users, or
 * lists the rows of a stored document found by its number. LoadItems moves rows with an Error into
 * ErrorItems and resolves the rest through GetExcelData. It then totals debit and credit over the
 * matched rows, while rows whose phone matches no user go to NotFoundItems. When a phone matches
 * several users, ChooseAccount raises PickUser and waits until the page sets PickedUser; that
 * setter clears PhoneHasMultiUsers, which releases the wait. SearchCommand replaces all lists with
 * the stored transactions of one document.
 */
using System;
using SmartAccount.Sender;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using System.Linq;
using System.Collections.ObjectModel;
using SmartAccount.Services;
using SmartAccount._Calc;
using System.Threading.Tasks;
using System.Windows.Input;
using SmartAccount.Call;
using System.Linq.Expressions;
using SmartAccount.Setting;

namespace SmartAccount.Models
{
    public class ListViewGroupingViewModel : ViewModelBase
    {
      
        public ObservableCollection<ExcelData> Items { get; set; }
        public ObservableCollection<ExcelData> ErrorItems;
        public ObservableCollection<ExcelData> NotFoundItems;

        private decimal totalcredit;
        

        private int errorCount;
        private int nodataCount;
       
        private User pickedUser;
        private List<User> phoneHasMultiUsers;
        private string docnumber;
        private string searchDoc;
        private bool isSearching;

        /// <summary>
        /// Raised by ChooseAccount once PhoneHasMultiUsers holds the candidates, so a handler can
        /// read them from there.
        /// </summary>
        public event EventHandler PickUser;

        void OnPickUser()
        {
            PickUser?.Invoke(this, EventArgs.Empty);
        }

        public ICommand LoadItems { get; }
        public ICommand SearchCommand { get; }
        private decimal totalDebit;
               FlowDirection excelDirection = GetDirection._GetDirectionD;
       
        public FlowDirection ExcelDirection { get => excelDirection; set => SetProperty(ref excelDirection, value); }

        public decimal TotalCredit { get => totalcredit; set => SetProperty(ref totalcredit, value); }
        public int ErrorCount { get => errorCount; set => SetProperty(ref errorCount, value); }
        public int NodataCount { get => nodataCount; set => SetProperty(ref nodataCount, value); }
        /// <summary>
        /// Clearing PhoneHasMultiUsers here is what ends the wait loop in ChooseAccount, so a
        /// picker must set this property, not the field.
        /// </summary>
        public User PickedUser { 
            get=> pickedUser; 
            set
            {
                SetProperty(ref pickedUser, value);
                PhoneHasMultiUsers.Clear();
                } 
            }
        public List<User> PhoneHasMultiUsers { get => phoneHasMultiUsers; set => SetProperty(ref phoneHasMultiUsers, value); }
        public string DocNumber { get => docnumber; set => SetProperty(ref docnumber, value); }
        public string SearchDoc { get => searchDoc; set => SetProperty(ref searchDoc, value); }
        public bool IsSearching { get => isSearching; set => SetProperty(ref isSearching, value); }
        public decimal TotalDebit { get => totalDebit; set => SetProperty(ref totalDebit, value); }

        public ListViewGroupingViewModel()
        {
            Items = new ObservableCollection<ExcelData>();
            ErrorItems = new ObservableCollection<ExcelData>();
            NotFoundItems = new ObservableCollection<ExcelData>();

            LoadItems = new Command( async () =>
            {
                // The import runs only when SERNO parses to 100 or less, or when the device
                // identifier equals the value derived from ActiveApp; otherwise the command does
                // nothing. A SERNO that is not a number makes int.Parse throw.
                if (int.Parse(Settings.SERNO) <= 100 || DependencyService.Get<ISALocHelper>().GetIdentifier().Equals(SecureEx.DgetAuth(Settings.ActiveApp)))
                {
                    IsBusy = true;
                    IsSearching = false;
                    DocNumber = string.Empty;
                    var excel = await ExcelHelper.GetExcelFile();

                    if (excel != null)

                    {
                        List<ExcelData> resultlist = new List<ExcelData>();

                        NodataCount = 0;
                        ErrorCount = 0;
                        // Earlier errors are dropped before the new file is split; NotFoundItems
                        // is cleared inside GetExcelData instead.
                        ErrorItems.Clear();

                        foreach (ExcelData item in excel)
                        {
                            if (string.IsNullOrEmpty(item.Error))
                            {
                                resultlist.Add(item);
                            }
                            else
                            {
                                ErrorItems.Add(item);
                            }
                        }
                        ErrorCount = ErrorItems.Count();
                        // Items is cleared only after the split. If the lookup returns null, the
                        // list stays empty and the previous totals are left unchanged.
                        Items.Clear();

                        var itemsresult = await GetExcelData(resultlist);

                        if (itemsresult != null)
                        {
                            foreach (var item in itemsresult)
                            {
                                Items.Add(item);

                            }

                            TotalCredit = Items.Sum(item => item.Credit);
                            TotalDebit = Items.Sum(item => item.Debit);

                        }
                        // ExcelHelper.Direction of 1 means left-to-right; any other value gives
                        // right-to-left.
                        if (ExcelHelper.Direction == 1)
                            ExcelDirection = FlowDirection.LeftToRight;
                        else
                            ExcelDirection = FlowDirection.RightToLeft;
                    }
                    IsBusy = false;
                }
            
            });
            SearchCommand = new Command(async () =>
                    {
                        try
                        {
                            // A SearchDoc that is null or not a whole number throws here and lands
                            // in the catch, and 0 returns before IsBusy is set. For "15", every
                            // transaction with QTY 15 is loaded, and each row reads its phone
                            // through item.User.
                            int docid = int.Parse(SearchDoc);
                            if (docid == 0)
                                return;
                            IsBusy = true;

                            if (!string.IsNullOrEmpty(SearchDoc))
                            {
                                Items?.Clear();
                                NotFoundItems?.Clear();
                                ErrorItems?.Clear();
                                ErrorCount = 0;
                                NodataCount = 0;
                                TotalCredit = decimal.Zero;
                                TotalDebit = decimal.Zero;
                                var items = await new SARepository<Transaction>(App.Database).GetAllWhereChildAsync(a => a.QTY == docid);
                                if(items?.Count>0)
                                {
                                    foreach(var item in items)
                                    {
                                        // Search rows are built with Date as yyyy/MM/dd text and
                                        // the user's phone, leaving UserId at 0 and Error null.
                                        Items.Add(new ExcelData
                                        {
                                            Date = item.TranDate.ToString("yyyy/MM/dd"),
                                            Phone = item.User.Phone,
                                            Debit = item.Debit,
                                            Credit = item.Credit,
                                            Description = item.Note
                                        });
                                    }

                                    TotalCredit = Items.Sum(item => item.Credit);
                                    TotalDebit = Items.Sum(item => item.Debit);
                                    // IsSearching turns true only when at least one transaction
                                    // was found; LoadItems turns it off again.
                                    if (Items.Count > 0)
                                        IsSearching = true;

                                }
                            }

                            IsBusy = false;
                        }
                        catch
                        {
                            IsBusy = false;
                        }
                        

                    });
        }

        /// <summary>
        /// Tries the phone exactly as written in the row, and only when no user matches does it
        /// retry with "00" in front. So "123" is looked up as "123" and then as "00123". Returns
        /// all matching users, which may be several.
        /// </summary>
        private async Task<List<User>> GetdataFromDatabase(ExcelData item)
        {
            
            var phone = "00" + item.Phone;
            
            var result = await new SARepository<User>(App.Database).GetALLWhereAsync(a => a.Phone == item.Phone);
            if(result.Any())
            {
                return result;
            }

            result = await new SARepository<User>(App.Database).GetALLWhereAsync(a => a.Phone == phone);

            return result;

        }

        /// <summary>
        /// Clears NotFoundItems, then sorts each row. No matching user sends the row to
        /// NotFoundItems, one user sets UserId and keeps the row, and several users trigger a
        /// prompt, keeping the row only if a user with Id above 0 is chosen. A declined prompt or
        /// no choice drops the row from both lists. Any exception clears IsBusy and returns null.
        /// </summary>
        private async Task<List<ExcelData>> GetExcelData(List<ExcelData> items)
        {
            try
            {
                NotFoundItems.Clear();
                var resultlist = new List<ExcelData>();
               
                foreach (var item in items)
                {
               
                    var result = await GetdataFromDatabase(item);
                    
                    if (result != null)
                    {
                        if(result.Any())
                        {

                            if(result.Count()>1)
                            {
                                // The alert title is the row's phone; answering no skips
                                // ChooseAccount and the row is dropped.
                                if(await Application.Current.MainPage.DisplayAlert(item.Phone,App._resourceApp.GetString("Choose"),App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO")))
                                {
                                    var UserId = await ChooseAccount(result);
                                    if (UserId > 0)
                                    {
                                        item.UserId = UserId;
                                        resultlist.Add(item);
                                    }
                                }

                            }
                            else
                            {
                                item.UserId = result[0].Id;
                                 resultlist.Add(item);
                                 }
                           
                        }
                        else
                        {
                            NotFoundItems.Add(item);
                        }
                    }
                    else
                    {
                        NotFoundItems.Add(item);
                    }
                    
              
                }
                // Counts only unmatched phones; rows dropped at a choice prompt are not counted.
                NodataCount = NotFoundItems.Count();
                return resultlist;

            }
            catch
            {
                IsBusy = false;
                return null;
            }
        }

        /// <summary>
        /// Hands the candidates to the page through PickUser, then waits on a pool thread until
        /// PickedUser's setter empties PhoneHasMultiUsers. A picker closed without a choice empties
        /// it too (UnFocused) and gives 0, so the row is dropped.
        /// </summary>
        private async Task<int> ChooseAccount(List<User> users)
        {

            // The field is written directly because the PickedUser setter clears
            // PhoneHasMultiUsers, which is still null on the first call.
            pickedUser = null;
            // Setting the candidate list before OnPickUser lets the handler read it, and a
            // non-empty list is also what keeps the wait below running.
            PhoneHasMultiUsers = users;
            OnPickUser();
         return await Task.Run(() =>
            {
              do
                {
              } while (PhoneHasMultiUsers.Count() > 0);
                return PickedUser?.Id ?? 0;
            }).ConfigureAwait(false); ;

        }
    }
}
