/*
 * Fields for the page's controls: the pickers PickUser, pickOfCUR, pickOfTrType, ErrorItems and
 * NotFoundItems, two buttons, and mypage.
 */
using SmartAccount.CustomControls;
using Xamarin.Forms;

namespace SmartAccount
{
    /// <summary>
    /// The controls that InitializeComponent builds.
    /// </summary>
    public partial class DisplayExcelPage
    {
        DisplayExcelPage mypage;
        Picker PickUser;
        Picker pickOfCUR;
        Picker pickOfTrType;
        MyButton BtnPkrCUR;
        MyButton GetTRtype;
        Picker ErrorItems;
        Picker NotFoundItems;
    }
}
