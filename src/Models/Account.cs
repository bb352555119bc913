/*
 * SQLite row for an account with balance, opening date as text, label colour and Owner, linked to
 * one User and one Currency. CascadeRead fills User and Currency from their ids on reads with
 * children, but cascades never write them.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SmartAccount.Models
{
    public class Account
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public decimal AccBalance { get; set; }
        public string AccOpenDate { get; set; }
        public string LabelColor { get; set; }
        public int Owner { get; set; }

        [ForeignKey(typeof(User))]
        public int UserId { get; set; }
        [ManyToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public User User { get; set; }


        [ForeignKey(typeof(Currency))]
        public int CurrencyId { get; set; }
        [ManyToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public Currency Currency { get; set; }

       

    }
}
