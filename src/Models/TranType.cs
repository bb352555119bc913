/*
 * Transaction type named by Tran_Type; transactions join through TranTypeId and cascade on all
 * operations. Id 1 is never deleted.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SmartAccount.Models
{
    public class TranType
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Tran_Type { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Transaction> Transactions { get; set; }
    }
}
