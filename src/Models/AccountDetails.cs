namespace SmartAccount.Models
{
    /// <summary>
    /// An account with the date of its last credit, for the balance lists.
    /// </summary>
    public class AccountDetails : Account
    {
        public string LastDate { get; set; }
    }
}
