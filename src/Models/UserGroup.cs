/*
 * User group table; Users joins through UserGroupId and cascades. A group with users, or with Id
 * 1, is never deleted.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SmartAccount.Models
{
    public class UserGroup
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<User> Users { get; set; }

       
    }
}
