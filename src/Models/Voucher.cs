/*
 * Unpersisted voucher for display or printing: every field except Info is a string, so amounts and
 * dates arrive already formatted. Info carries a Company_INFO value.
 */
namespace SmartAccount.Models
{
    public class Voucher
    {
        public string Title { get; set; }
        public string DocNumber { get; set; }
        public string Amount { get; set; }
        public string DueDate { get; set; }
        public string TranDate { get; set; }
        public string CustName { get; set; }
        public string BNFT { get; set; }
        public string Note { get; set; }
        public string VoucherDetails { get; set; }
        public string CheckTransNo { get; set; }
        public string Currency { get; set; }
        public string Accountant { get; set; }
        public Company_INFO Info { get; set; }
    }
}
