/*
 * A popup help page that shows either an Excel import help panel or an expandable help list, in
 * Arabic or English. The language is chosen the same way in every branch: a non-empty
 * Settings.language of "ar" means Arabic and any other non-empty value means English, while an
 * empty setting falls back to Arabic only when the device flow direction is right-to-left. The
 * constructor fills the Excel text through Init, binds a language-specific list model, and may
 * pre-expand one list entry. Later taps on list entries are routed to that same model.
 */
using Rg.Plugins.Popup.Pages;
using SmartAccount.Setting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : PopupPage
    {
        /// <summary>
        /// Holds the constructor argument: 1000 selects the Excel help panel, and other non-zero
        /// values are positions in the bound model's Items list.
        /// </summary>
        int _index;
        /// <summary>
        /// Only id 1000 changes anything here; any other id leaves the XAML defaults of StackHelp
        /// and ExcelHelp unchanged.
        /// </summary>
        void Init(int id)
        {
            // Swaps the visible panel before the text is filled, so the Excel instructions are
            // visible whatever language branch runs next.
            if (id == 1000)
            {
                StackHelp.IsVisible = false;
                ExcelHelp.IsVisible = true;
                // With no saved language, the device's right-to-left layout decides between the
                // Arabic and English texts, which are identical in both outer branches.
                if (string.IsNullOrEmpty(SmartAccount.Setting.Settings.language))
                {
                    if (Device.FlowDirection == FlowDirection.RightToLeft)
                    {
                        phone.Text = "كماهو مسجل في التطبيق";
                        Expln2.Text = "* يجب إضافة الحسابات الغيرموجودة مسبقاً في التطبيق يدوياً قبل الاستيراد من Excel.";
                        Expln.Text = "* ملفات الاكسل التي تم تصديرها من هذا التطبيق يتم استيرادها مباشرة بدون أي تعديل عليها.";
                        Expln1.Text = "# ملفات الإكسل المُعدة يدويا أو المصدرة من خلال نظام آخر يجب أن يكون تنسيقهاوترتيب حقولها كما هو موضح في المثال أدناه.";
                        Expln3.Text = "* رقم الهاتف يعتبر رقم الحساب .";
                    }
                    else
                    {
                        phone.Text = "As registered in the application";
                        Expln2.Text = "* Accounts that were not previously in the application must be added manually before importing from Excel.";
                        Expln.Text = "* Any Excel files exported from this application can be imported directly without any modification.";
                        Expln1.Text = "# Excel files prepared manually or exported through another system should be formatted and their fields arranged as shown in the example below.";
                        Expln3.Text = "* The phone number is the account number.";
                    }
                }
                else
                {
                    // Only the exact value "ar" selects Arabic; any other saved code gets the
                    // English text.
                    if (SmartAccount.Setting.Settings.language == "ar")
                    {
                        phone.Text = "كماهو مسجل في التطبيق";
                        Expln2.Text = "* يجب إضافة الحسابات الغيرموجودة مسبقاً في التطبيق يدوياً قبل الاستيراد من Excel.";
                        Expln.Text = "* ملفات الاكسل التي تم تصديرها من هذا التطبيق يتم استيرادها مباشرة بدون أي تعديل عليها.";
                        Expln1.Text = "# ملفات الإكسل المُعدة يدويا أو المصدرة من خلال نظام آخر يجب أن يكون تنسيقهاوترتيب حقولها كما هو موضح في المثال أدناه.";
                        Expln3.Text = "* رقم الهاتف يعتبر رقم الحساب .";
                    }
                    else
                    {
                        phone.Text = "As registered in the application";
                        Expln2.Text = "* Accounts that were not previously in the application must be added manually before importing from Excel.";
                        Expln.Text = "* Any Excel files exported from this application can be imported directly without any modification.";
                        Expln1.Text = "# Excel files prepared manually or exported through another system should be formatted and their fields arranged as shown in the example below.";
                        Expln3.Text = "* The phone number is the account number.";
                    }
                }
            }
        }
        /// <summary>
        /// The index must be 0, 1000, or a valid position in the bound model's Items, otherwise the
        /// Items lookup below throws.
        /// </summary>
        public HelpPage(int index)
        {
            // Must run before Init, because Init writes to named controls that InitializeComponent
            // creates.
            InitializeComponent();
            Init(index);
            // MainListView is bound for Arabic and MainListViewen for English, using the same
            // language test as Init.
            if (string.IsNullOrEmpty(SmartAccount.Setting.Settings.language))
            {
                if (Device.FlowDirection == FlowDirection.RightToLeft)
                {
                    BindingContext = new SmartAccount.Models.MainListView();
                }
                else
                {
                    BindingContext = new SmartAccount.Models.MainListViewen();
                }
            }
            else
            {
                if (SmartAccount.Setting.Settings.language == "ar")
                {
                    BindingContext = new SmartAccount.Models.MainListView();
                }
                else
                {
                    BindingContext = new SmartAccount.Models.MainListViewen();
                }
            }

            // Title text comes from the app's resource lookup rather than the language branches
            // used for the body.
            Title = App._resourceApp.GetString("Help");
            _index = index;
            // Neither 0 nor 1000 pre-expands an entry; for example, index 3 passes Items[3] to
            // ShoworHiddenItems on the matching model.
            if (_index != 1000 && _index != 0)
            {
                if (string.IsNullOrEmpty(SmartAccount.Setting.Settings.language))
                {
                    if (Device.FlowDirection == FlowDirection.RightToLeft)
                    {
                        // The pattern match only succeeds when the bound model type agrees with
                        // the language just re-tested, which holds here because the binding was
                        // set a few lines earlier with the same test.
                        if (this.BindingContext is SmartAccount.Models.MainListView list)
                            list.ShoworHiddenItems(list.Items[_index]);
                    }
                    else
                    {
                        if (this.BindingContext is SmartAccount.Models.MainListViewen list)
                            list.ShoworHiddenItems(list.Items[_index]);
                    }
                }
                else
                {
                    if (SmartAccount.Setting.Settings.language == "ar")
                    {
                        if (this.BindingContext is SmartAccount.Models.MainListView list)
                            list.ShoworHiddenItems(list.Items[_index]);
                    }
                    else
                    {
                        if (this.BindingContext is SmartAccount.Models.MainListViewen list)
                            list.ShoworHiddenItems(list.Items[_index]);
                    }
                }

            }
        }

        /// <summary>
        /// Handles a tap on a help list entry by passing the tapped Item to the bound model's
        /// ShoworHiddenItems.
        /// </summary>
        private void ListViewItem_Tabbed(object sender, ItemTappedEventArgs e)
        {
            // The "as" cast yields null if the tapped object is not an Item, and that null is
            // still passed on.
            SmartAccount.Models.Item item = e.Item as SmartAccount.Models.Item;
            if (string.IsNullOrEmpty(SmartAccount.Setting.Settings.language))
            {
                if (Device.FlowDirection == FlowDirection.RightToLeft)
                {
                    if (this.BindingContext is SmartAccount.Models.MainListView list)
                        list.ShoworHiddenItems(item);
                }
                else
                {
                    if (this.BindingContext is SmartAccount.Models.MainListViewen list)
                        list.ShoworHiddenItems(item);
                }
            }
            else
            {
                // The language is read again at tap time. If the setting no longer matches the
                // model type bound at construction, the type check fails and the tap does nothing.
                if (SmartAccount.Setting.Settings.language == "ar")
                {
                    if (this.BindingContext is SmartAccount.Models.MainListView list)
                        list.ShoworHiddenItems(item);
                }
                else
                {
                    if (this.BindingContext is SmartAccount.Models.MainListViewen list)
                        list.ShoworHiddenItems(item);
                }
            }
        }
    }
}
