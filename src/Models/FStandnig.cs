/*
 * Plain holder with no SQLite attributes: user id, account name, address, group.
 */
namespace SmartAccount.Models
{
    public class FStandnig
    {
        public int userId { get; set; }
        public string AccName { get; set; }
        public string Address { get; set; }
        public string userGroup { get; set; }
    }
}
