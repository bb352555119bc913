/*
 * Currency table keyed by Id; CurName is what Settings.DefCurrency is compared against. Accounts
 * and Transactions join through CurrencyId and cascade on every operation.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SmartAccount.Models
{
    public class Currency
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string CurName { get; set; }
        public string Desc { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Account> Accounts { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Transaction> Transactions { get; set; }
    }
}
