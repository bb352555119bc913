// Stand-in for SQLiteNetExtensions (not served here): marks a List<Child> property whose
// elements point back at this entity through their [ForeignKey] column.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class OneToManyAttribute : RelationshipAttribute
    {
    }
}
