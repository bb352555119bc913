namespace SmartAccount.Models
{
    /// <summary>
    /// Kinds of pages reachable from the menu.
    /// </summary>
    public enum MenuItemType
    {
        Browse,
        About
    }
}
