/*
 * Person record with phone, code, address and Owner, in one UserGroup and at most one Region.
 * GetRegion and GroupName turn ids into display names. Accounts and Transactions owned by the user
 * cascade on all operations, while UserGroup and Region only load on read.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SmartAccount.Models
{
    public class User
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Code { get; set; }
        public int Owner { get; set; }
        public string Address{ get; set; }


        [ForeignKey(typeof(UserGroup))]
        public int UserGroupId { get; set; }

        [ManyToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public UserGroup UserGroup { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Account> Accounts { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Transaction> Transactions { get; set; }

        [ForeignKey(typeof(Region))]
        public int? RegionId { get; set; }

        [ManyToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public Region Region { get; set; }
   
    }
}
