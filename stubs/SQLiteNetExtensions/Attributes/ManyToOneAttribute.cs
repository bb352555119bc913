// Stand-in for SQLiteNetExtensions (not served here): marks a property holding the one entity
// that this entity's [ForeignKey] column points at.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ManyToOneAttribute : RelationshipAttribute
    {
    }
}
