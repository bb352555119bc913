/*
 * A transaction's line item: unit price, quantity and detail text, in its own table. TransactionId
 * links it to its Transaction, whose Accounts list holds these rows.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SmartAccount.Models
{
    public class OrderDetails
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public decimal UnitPrice { get; set; }
        public string Details { get; set; }
        public int Qty  { get; set; }

        [ForeignKey(typeof(Transaction))]
        public int TransactionId { get; set; }
        [ManyToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public Transaction Transaction { get; set; }
    }
}
