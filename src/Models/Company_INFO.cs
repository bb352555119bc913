using SQLite;

namespace SmartAccount.Models
{
    /// <summary>
    /// The company's name, phone and address shown on reports and vouchers; one row, Id 1.
    /// </summary>
    public class Company_INFO
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
    }
}
