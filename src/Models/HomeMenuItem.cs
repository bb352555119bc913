/*
 * One navigation menu entry: its type id, title and icon source.
 */
namespace SmartAccount.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
        public string IconSource { get; set; }
    }
}
