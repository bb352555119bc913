/*
 * Region table; Users holds users whose nullable RegionId points here, and a non-empty list blocks
 * deletion.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;

namespace SmartAccount.Models
{
    public class Region
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<User> Users { get; set; }
    }
}
