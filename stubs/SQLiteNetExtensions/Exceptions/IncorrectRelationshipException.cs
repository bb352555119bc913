// Stand-in for SQLiteNetExtensions (not served here): the error raised when a relationship
// property cannot be resolved (no matching [ForeignKey] on either side, or a OneToMany that is
// not a list). The app imports this namespace (SARepository.cs) without catching it.
using System;

namespace SQLiteNetExtensions.Exceptions
{
    public class IncorrectRelationshipException : Exception
    {
        public IncorrectRelationshipException(Type type, string propertyName, string message)
            : base(type.Name + "." + propertyName + ": " + message)
        {
            TypeName = type.Name;
            PropertyName = propertyName;
        }

        public string TypeName { get; }

        public string PropertyName { get; }
    }
}
