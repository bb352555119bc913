// Stand-in for SQLiteNetExtensions (not served here): the common base of the relationship
// attributes. It derives from SQLite.IgnoreAttribute so that sqlite-net's CreateTable and its
// inserts and updates leave the navigation properties out of the table.
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        /// <summary>
        /// The operations that follow this relationship.
        /// </summary>
        public CascadeOperation CascadeOperations { get; set; }
    }
}
