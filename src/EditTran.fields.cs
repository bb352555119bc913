/*
 * Fields for the edit page's controls, with separate amount entries _AmntD and _AmntC.
 */
using SmartAccount.CustomControls;
using Xamarin.Forms;

namespace SmartAccount
{
    /// <summary>
    /// The controls that InitializeComponent builds.
    /// </summary>
    public partial class EditTran
    {
        Picker pickOfUType;
        Picker pickOfFiles;
        Image Cancel;
        Image Reminder;
        MyButton GetTRtype;
        MyButton btn1;
        MyButton btn2;
        Label lbl1;
        Label lbl2;
        Label lbl3;
        /// <summary>
        /// Update_Clicked reads _AmntC when that entry is enabled and _AmntD otherwise, so only one
        /// of them supplies the amount.
        /// </summary>
        Entry _AmntD;
        Entry _AmntC;
        Entry _Note;
        DatePicker _DatePicker;
        ListView _ListView;
    }
}
