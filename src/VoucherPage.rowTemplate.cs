/*
 * Builds a Xamarin.Forms template for list cells that show an item's Name as a bold, centered,
 * black label; the lambda runs for each new cell, so every cell gets its own label and binding.
 */
using Xamarin.Forms;

namespace SmartAccount
{
    public partial class VoucherPage : global::Xamarin.Forms.ContentPage
    {
        private static global::Xamarin.Forms.DataTemplate CreateNameCellTemplate ()
        {
            return new global::Xamarin.Forms.DataTemplate (() =>
            {
                global::Xamarin.Forms.Label nameLabel = new global::Xamarin.Forms.Label
                {
                    FontAttributes = global::Xamarin.Forms.FontAttributes.Bold,
                    HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                    TextColor = global::Xamarin.Forms.Color.Black
                };
                // The path is relative to the cell's BindingContext, so the label reads Name from
                // whatever item that cell is showing.
                nameLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, "Name");
                return new global::Xamarin.Forms.ViewCell
                {
                    View = nameLabel
                };
            });
        }
    }
}
