/*
 * Builds the cell template for a popup page's list, showing each bound item's Name as bold,
 * centered black text.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    public partial class EditTran : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Variables
        /// <summary>
        /// Expression-bodied, so each read creates a new DataTemplate.
        /// </summary>
        private DataTemplate NameItemTemplate => new DataTemplate(() =>
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            label.SetBinding(Label.TextProperty, "Name");
            return new ViewCell { View = label };
        });
        #endregion

        #region Events

        #endregion
    }
}
