/*
 * Backs the screen that edits shortcut entries. It loads every stored FTxtEnterd record into
 * LstItems when constructed and again on refresh, keeps an FItem being edited, and picks the help
 * text by language. GetItems is async void, so the constructor and RefreshItemsAsync return before
 * the records arrive. Rows are inserted at index 0, which reverses the order the repository
 * returns them in. Refresh resets the edit state, hight and Counter to their starting values
 * before reloading.
 */
using System;
using SmartAccount.Sender;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SmartAccount._Calc;
using SmartAccount.Setting;

namespace SmartAccount.Models
{
    public class FEviewModel : ViewModelBase
    {
        private FTxtEnterd item;
        private bool isRefreshing;
        private int _hight = 100;
        private int _counter = 20;
        private bool _bool;
        private bool _Edit;
        private ObservableCollection<FTxtEnterd> _Items;
        /// <summary>
        /// A new Command is built every time this property is read, and each one runs the
        /// synchronous reset and reload.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(() =>
                    {
                        RefreshItemsAsync();
                    });
            }
        }

       

        public FEviewModel()
        {
            LstItems = new ObservableCollection<FTxtEnterd>();
                       FItem = new FTxtEnterd();
            IsOk = false;
            Edit = true;
            GetItems();
        }
         string ArabicDesc => @"يمكنك إنشاء اختصار لأي من التفاصيل التي تستخدمها بشكل متكرر عند إدخال الحركات.
اكتب الكود / في حقل التفاصيل الخاص بشاشة العمليات متبوعًا بأحد الاختصارات المدخلة من خلال هذه الشاشة ، ستظهر تفاصيل هذا الاختصار مع إمكانية تحريرها.";

        string EnglishDesc => @"You can create a shortcut for each the details that you use frequently when making any money entery.Type code / in the Details field followed by one of the predefined shortcuts, the details for that shortcut will appear with the ability to edit them.";

        /// <summary>
        /// With no saved language, the text follows the device flow direction, and left-to-right
        /// gives English. A saved "en-US" gives English, and any other saved language gives the
        /// Arabic text.
        /// </summary>
        public string _Help {
            get
            {
                string Des;
                if (string.IsNullOrEmpty(Settings.language))
                {
                    if(Device.FlowDirection== FlowDirection.LeftToRight)
                        {
                        Des = EnglishDesc;
                    }
                    else
                    {
                        Des = ArabicDesc;
                    }
                }else if(Settings.language=="en-US")
                    {
                    Des = EnglishDesc;
                }
                else
                {
                    Des = ArabicDesc;
                }
                return Des;
            }
        }
        public ObservableCollection<FTxtEnterd> LstItems
        {
            get => _Items;
            private set => SetProperty(ref _Items, value);
        }

        public bool IsOk
        {
            get => _bool;
            set => SetProperty(ref _bool, value);
        }

        public bool Edit
        {
            get => _Edit;
            set => SetProperty(ref _Edit, value);
        }
        public int hight
        {
            get => _hight;
            set => SetProperty(ref _hight, value);
        }

        public FTxtEnterd FItem
        {
            get => item;
            set
            {
                SetProperty(ref item, value);
                
            }
        }
                       
        /// <summary>
        /// Each record is inserted at the front, so repository order A, B, C shows as C, B, A.
        /// </summary>
        private async void GetItems()
        {
            SARepository<FTxtEnterd> repo = new SARepository<FTxtEnterd>(App.Database);
            List<FTxtEnterd> result = await repo.GetAllAsync();
           
            foreach (var item in result)
            {
                LstItems.Insert(0, item);
            }
        }
        void RefreshItemsAsync()
        {

            IsRefreshing = true;

            Edit = true;
            hight = 100;
            // A fresh collection is assigned before GetItems runs, because GetItems only inserts
            // and would otherwise add the records again on top of the old ones.
            LstItems = null;
            FItem = null;
            FItem = new FTxtEnterd();
            
            IsOk = false;
            Counter = 20;
            LstItems = new ObservableCollection<FTxtEnterd>();
            
                       GetItems();

            // GetItems returns at its first await, so this line runs while the reload is still
            // pending.
            IsRefreshing = false;
        }

        public bool IsRefreshing
        {
            get => isRefreshing;
            set => SetProperty(ref isRefreshing, value);
           }

       
        public int Counter { get => _counter; set => SetProperty(ref _counter, value); }
    }
}
