/*
 * Declares the fields through which the page's code reaches its controls, plus three methods that
 * each return the content for a list row.
 */
using SmartAccount.CustomControls;
using Xamarin.Forms;

namespace SmartAccount
{
    /// <summary>
    /// The controls that InitializeComponent builds, and the row templates of its lists.
    /// </summary>
    public partial class AddTranPage
    {
        ActivityIndicator _isBusy;
        Label LType;
        Entry AccNameList;
        Entry _Note;
        MyButton BtnPkrCUR;
        MyButton GetTRtype;
        MyButton btn1;
        MyButton btn2;
        Image calc;
        Image Reminder;
        Image camera;
        CheckBox chknocash;
        Picker pickOfCUR;
        Picker pickOfTrType;
        MyEntery _Amnt;
        DatePicker _DatePicker;
        ListView list;
        ListView _ListView;
        ListView _ListDetail;

        object LoadTranTemplate()
        {
            // Returns the cell that DoTransaction.CreateTransactionCell builds directly, not
            // through a template's CreateContent.
            return DoTransaction.CreateTransactionCell();
        }

        object LoadAccountNameTemplate()
        {
            // Each call builds fresh content from the template that CreateUserWithGroupTemplate
            // returns, and LoadDetailTemplate does the same with CreateNameTemplate.
            return CreateUserWithGroupTemplate().CreateContent();
        }

        object LoadDetailTemplate()
        {
            return CreateNameTemplate().CreateContent();
        }
    }
}
