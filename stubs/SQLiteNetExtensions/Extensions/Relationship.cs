// Stand-in for SQLiteNetExtensions (not served here): how the relationships of an entity type
// are found, by reflection on its [ManyToOne], [OneToMany] and [ForeignKey] attributes.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SQLiteNetExtensions.Attributes;
using SQLiteNetExtensions.Exceptions;

namespace SQLiteNetExtensions.Extensions
{
    /// <summary>
    /// One relationship property of an entity type.
    /// </summary>
    internal sealed class Relationship
    {
        private static readonly ConcurrentDictionary<Type, IReadOnlyList<Relationship>> Cache =
            new ConcurrentDictionary<Type, IReadOnlyList<Relationship>>();

        /// <summary>The navigation property (an entity, or a list of entities).</summary>
        public PropertyInfo Property { get; private set; }

        /// <summary>True for OneToMany, false for ManyToOne.</summary>
        public bool IsToMany { get; private set; }

        /// <summary>The related entity type (the list's element type for OneToMany).</summary>
        public Type TargetType { get; private set; }

        /// <summary>
        /// ManyToOne: the owner's column holding the target's key. OneToMany: the child's column
        /// holding the owner's key.
        /// </summary>
        public PropertyInfo ForeignKey { get; private set; }

        /// <summary>OneToMany only: the child's ManyToOne property pointing back at the owner, if any.</summary>
        public PropertyInfo Inverse { get; private set; }

        public CascadeOperation Cascade { get; private set; }

        public bool Has(CascadeOperation operation)
        {
            return (Cascade & operation) == operation;
        }

        public static IReadOnlyList<Relationship> Of(Type type)
        {
            return Cache.GetOrAdd(type, Discover);
        }

        private static IReadOnlyList<Relationship> Discover(Type type)
        {
            var result = new List<Relationship>();
            foreach (var property in type.GetRuntimeProperties())
            {
                if (property.GetIndexParameters().Length != 0 || property.GetMethod == null || property.GetMethod.IsStatic)
                {
                    continue;
                }

                var manyToOne = property.GetCustomAttribute<ManyToOneAttribute>(true);
                var oneToMany = property.GetCustomAttribute<OneToManyAttribute>(true);
                if (manyToOne != null)
                {
                    var target = property.PropertyType;
                    var foreignKey = FindForeignKey(type, target);
                    if (foreignKey == null)
                    {
                        throw new IncorrectRelationshipException(type, property.Name,
                            "no property with [ForeignKey(typeof(" + target.Name + "))] on " + type.Name);
                    }
                    result.Add(new Relationship
                    {
                        Property = property,
                        IsToMany = false,
                        TargetType = target,
                        ForeignKey = foreignKey,
                        Cascade = manyToOne.CascadeOperations
                    });
                }
                else if (oneToMany != null)
                {
                    var child = ElementType(property.PropertyType);
                    if (child == null)
                    {
                        throw new IncorrectRelationshipException(type, property.Name, "a OneToMany property must be a List<T>");
                    }
                    var foreignKey = FindForeignKey(child, type);
                    if (foreignKey == null)
                    {
                        throw new IncorrectRelationshipException(type, property.Name,
                            "no property with [ForeignKey(typeof(" + type.Name + "))] on " + child.Name);
                    }
                    var inverse = child.GetRuntimeProperties().FirstOrDefault(p =>
                        p.PropertyType == type
                        && p.SetMethod != null
                        && p.GetCustomAttribute<ManyToOneAttribute>(true) != null);
                    result.Add(new Relationship
                    {
                        Property = property,
                        IsToMany = true,
                        TargetType = child,
                        ForeignKey = foreignKey,
                        Inverse = inverse,
                        Cascade = oneToMany.CascadeOperations
                    });
                }
            }
            return result;
        }

        private static PropertyInfo FindForeignKey(Type owner, Type target)
        {
            var candidates = owner.GetRuntimeProperties()
                .Select(p => new { Property = p, Attribute = p.GetCustomAttribute<ForeignKeyAttribute>(true) })
                .Where(x => x.Attribute != null && x.Attribute.ForeignType != null)
                .ToList();
            var exact = candidates.FirstOrDefault(x => x.Attribute.ForeignType == target);
            if (exact != null)
            {
                return exact.Property;
            }
            var assignable = candidates.FirstOrDefault(x => x.Attribute.ForeignType.IsAssignableFrom(target));
            return assignable?.Property;
        }

        private static Type ElementType(Type listType)
        {
            if (!listType.IsGenericType || listType.GetGenericArguments().Length != 1)
            {
                return null;
            }
            var element = listType.GetGenericArguments()[0];
            // List<C> itself, or an interface it implements (IList<C>, ICollection<C>, IEnumerable<C>).
            return listType.IsAssignableFrom(typeof(List<>).MakeGenericType(element)) ? element : null;
        }

        /// <summary>
        /// A new List of the element type that fits the navigation property.
        /// </summary>
        public IList NewList()
        {
            return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(TargetType));
        }

        /// <summary>
        /// True for a key that names no row: null, 0, an empty string or an empty Guid.
        /// </summary>
        public static bool IsEmptyKey(object key)
        {
            switch (key)
            {
                case null:
                    return true;
                case string s:
                    return s.Length == 0;
                case Guid g:
                    return g == Guid.Empty;
                case IConvertible c when IsNumeric(key.GetType()):
                    return c.ToDecimal(CultureInfo.InvariantCulture) == 0m;
                default:
                    return false;
            }
        }

        private static bool IsNumeric(Type t)
        {
            return t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte)
                || t == typeof(uint) || t == typeof(ulong) || t == typeof(ushort) || t == typeof(sbyte)
                || t == typeof(decimal) || t == typeof(double) || t == typeof(float);
        }

        /// <summary>
        /// Converts a key value to the type of the property that is to hold it; null becomes the
        /// property type's default (0 for an int, null for an int? or a string).
        /// </summary>
        public static object ConvertKey(object value, Type propertyType)
        {
            var underlying = Nullable.GetUnderlyingType(propertyType);
            if (value == null)
            {
                return propertyType.IsValueType && underlying == null ? Activator.CreateInstance(propertyType) : null;
            }
            var target = underlying ?? propertyType;
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target == typeof(Guid))
            {
                return Guid.Parse(value.ToString());
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A key for the (type, primary key) cache of recursive reads.
        /// </summary>
        public static string CacheKey(Type type, object pk)
        {
            return type.FullName + "|" + Convert.ToString(pk, CultureInfo.InvariantCulture);
        }
    }
}
