// Stand-in for SQLiteNetExtensions (not served here): marks a real column that holds the primary
// key of a row of another table. Unlike the relationship attributes it is not ignored by
// sqlite-net, so it derives from Attribute.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        /// <summary>
        /// The entity type whose primary key this column holds.
        /// </summary>
        public Type ForeignType { get; }

        public CascadeOperation CascadeOperations { get; set; }
    }
}
