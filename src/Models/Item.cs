/*
 * A titled block of formatted text with a visibility flag.
 */
using Xamarin.Forms;

namespace SmartAccount.Models
{
    public class Item
    {
        public FormattedString text { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; }
    }
}
