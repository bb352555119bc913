// Stand-in for SQLiteNetExtensions (not served here): loading entities with their related
// entities over a SQLiteConnection. The app calls the async forms (SQLiteNetExtensionsAsync);
// these do the work under the connection's lock.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    internal static class ReadOperations
    {
        /// <summary>
        /// Loads the row with the given primary key and its relationships. Throws
        /// InvalidOperationException when there is no such row (as sqlite-net's Get does).
        /// With recursive, the loaded entities' CascadeRead relationships are followed too.
        /// </summary>
        internal static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false)
            where T : new()
        {
            var element = conn.Get<T>(pk);
            LoadChildren(conn, element, recursive, recursive ? new Dictionary<string, object>() : null);
            return element;
        }

        /// <summary>
        /// Loads every row matching the filter (all rows when it is null) with its relationships.
        /// </summary>
        internal static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null,
            bool recursive = false)
            where T : new()
        {
            var query = conn.Table<T>();
            if (filter != null)
            {
                query = query.Where(filter);
            }
            var elements = query.ToList();
            var cache = recursive ? new Dictionary<string, object>() : null;
            var mapping = conn.GetMapping(typeof(T));
            for (var i = 0; i < elements.Count; i++)
            {
                // A row already loaded while following an earlier row keeps that instance.
                if (recursive && mapping.PK != null
                    && cache.TryGetValue(Relationship.CacheKey(typeof(T), mapping.PK.GetValue(elements[i])), out var known)
                    && known is T same)
                {
                    elements[i] = same;
                    continue;
                }
                LoadChildren(conn, elements[i], recursive, cache);
            }
            return elements;
        }

        /// <summary>
        /// Fills every relationship property of the element. The cache, used when recursive,
        /// maps (type, primary key) to the instance already loaded, so cycles end.
        /// </summary>
        internal static void LoadChildren(SQLiteConnection conn, object element, bool recursive,
            Dictionary<string, object> cache)
        {
            var type = element.GetType();
            var mapping = conn.GetMapping(type);
            if (recursive && mapping.PK != null)
            {
                cache[Relationship.CacheKey(type, mapping.PK.GetValue(element))] = element;
            }
            foreach (var relationship in Relationship.Of(type))
            {
                if (relationship.Property.SetMethod == null)
                {
                    continue;
                }
                if (relationship.IsToMany)
                {
                    LoadToMany(conn, element, mapping, relationship, recursive, cache);
                }
                else
                {
                    LoadToOne(conn, element, relationship, recursive, cache);
                }
            }
        }

        private static void LoadToOne(SQLiteConnection conn, object element, Relationship relationship,
            bool recursive, Dictionary<string, object> cache)
        {
            var foreignKey = relationship.ForeignKey.GetValue(element);
            object value = null;
            if (!Relationship.IsEmptyKey(foreignKey))
            {
                var targetMapping = conn.GetMapping(relationship.TargetType);
                var cacheKey = Relationship.CacheKey(relationship.TargetType, foreignKey);
                if (!(recursive && cache.TryGetValue(cacheKey, out value)))
                {
                    var pk = targetMapping.PK == null
                        ? foreignKey
                        : Relationship.ConvertKey(foreignKey, targetMapping.PK.ColumnType);
                    // Null when the row the key names is missing.
                    value = conn.Find(pk, targetMapping);
                    if (value != null && recursive && relationship.Has(CascadeOperation.CascadeRead))
                    {
                        LoadChildren(conn, value, true, cache);
                    }
                }
            }
            relationship.Property.SetValue(element, value);
        }

        private static void LoadToMany(SQLiteConnection conn, object element, TableMapping mapping,
            Relationship relationship, bool recursive, Dictionary<string, object> cache)
        {
            var list = relationship.NewList();
            var pk = mapping.PK?.GetValue(element);
            if (!Relationship.IsEmptyKey(pk))
            {
                var childMapping = conn.GetMapping(relationship.TargetType);
                var sql = "SELECT * FROM " + Sql.Quote(childMapping.TableName)
                    + " WHERE " + Sql.Quote(Sql.Column(childMapping, relationship.ForeignKey)) + " = ?";
                foreach (var loaded in conn.Query(childMapping, sql, pk))
                {
                    var child = loaded;
                    if (recursive)
                    {
                        var cacheKey = childMapping.PK == null
                            ? null
                            : Relationship.CacheKey(relationship.TargetType, childMapping.PK.GetValue(loaded));
                        if (cacheKey != null && cache.TryGetValue(cacheKey, out var known))
                        {
                            child = known;
                        }
                        else if (relationship.Has(CascadeOperation.CascadeRead))
                        {
                            LoadChildren(conn, child, true, cache);
                        }
                    }
                    relationship.Inverse?.SetValue(child, element);
                    list.Add(child);
                }
            }
            relationship.Property.SetValue(element, list);
        }
    }
}
