// Stand-in for SQLiteNetExtensions (not served here): the cascade flags of a relationship.
using System;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Which operations follow a relationship: reading (recursive loads), inserting and deleting.
    /// </summary>
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 2,
        CascadeInsert = 4,
        CascadeDelete = 8,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }
}
