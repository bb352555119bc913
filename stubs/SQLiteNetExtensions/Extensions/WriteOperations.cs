// Stand-in for SQLiteNetExtensions (not served here): inserting, updating and deleting entities
// together with their relationships over a SQLiteConnection. The app calls the async forms
// (SQLiteNetExtensionsAsync); these do the work under the connection's lock.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    internal static class WriteOperations
    {
        /// <summary>
        /// Inserts the element (filling an auto-increment key), then the elements not yet stored
        /// of its CascadeInsert lists (with their own relationships when recursive), then writes
        /// the foreign keys as UpdateWithChildren does.
        /// </summary>
        internal static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            Insert(conn, element, recursive, new HashSet<object>(ReferenceComparer.Instance));
        }

        /// <summary>
        /// Sets each ManyToOne foreign key from its navigation property (null or 0 when that is
        /// null), updates the row, then links the OneToMany children: those in each list get
        /// this element's key, and every other row linked to it is detached (foreign key NULL),
        /// so a null list detaches them all.
        /// </summary>
        internal static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            var type = element.GetType();
            var relationships = Relationship.Of(type);
            foreach (var relationship in relationships.Where(r => !r.IsToMany))
            {
                if (relationship.ForeignKey.SetMethod == null)
                {
                    continue;
                }
                var target = relationship.Property.GetValue(element);
                object key = null;
                if (target != null)
                {
                    key = conn.GetMapping(relationship.TargetType).PK?.GetValue(target);
                }
                relationship.ForeignKey.SetValue(element, Relationship.ConvertKey(key, relationship.ForeignKey.PropertyType));
            }

            conn.Update(element);

            var mapping = conn.GetMapping(type);
            var pk = mapping.PK?.GetValue(element);
            foreach (var relationship in relationships.Where(r => r.IsToMany))
            {
                UpdateToMany(conn, element, pk, relationship);
            }
        }

        /// <summary>
        /// Deletes the element by its primary key; when recursive, first the values held in
        /// memory by its CascadeDelete relationships, and theirs in turn.
        /// </summary>
        internal static void Delete(this SQLiteConnection conn, object element, bool recursive)
        {
            if (!recursive)
            {
                conn.Delete(element);
                return;
            }
            DeleteRecursive(conn, element, new HashSet<object>(ReferenceComparer.Instance));
        }

        private static void Insert(SQLiteConnection conn, object element, bool recursive, HashSet<object> visited)
        {
            if (!visited.Add(element))
            {
                return;
            }
            conn.Insert(element);

            var mapping = conn.GetMapping(element.GetType());
            var pk = mapping.PK?.GetValue(element);
            foreach (var relationship in Relationship.Of(element.GetType()))
            {
                if (!relationship.IsToMany || !relationship.Has(CascadeOperation.CascadeInsert))
                {
                    continue;
                }
                var childMapping = conn.GetMapping(relationship.TargetType);
                foreach (var child in Elements(relationship.Property.GetValue(element)))
                {
                    if (visited.Contains(child)
                        || (childMapping.PK != null && !Relationship.IsEmptyKey(childMapping.PK.GetValue(child))))
                    {
                        continue;
                    }
                    // Linked in memory first, so the child's own update keeps the link.
                    relationship.ForeignKey.SetValue(child, Relationship.ConvertKey(pk, relationship.ForeignKey.PropertyType));
                    relationship.Inverse?.SetValue(child, element);
                    if (recursive)
                    {
                        Insert(conn, child, true, visited);
                    }
                    else
                    {
                        visited.Add(child);
                        conn.Insert(child);
                    }
                }
            }

            conn.UpdateWithChildren(element);
        }

        private static void UpdateToMany(SQLiteConnection conn, object element, object pk, Relationship relationship)
        {
            var childMapping = conn.GetMapping(relationship.TargetType);
            if (childMapping.PK == null)
            {
                return;
            }
            var table = Sql.Quote(childMapping.TableName);
            var foreignKey = Sql.Quote(Sql.Column(childMapping, relationship.ForeignKey));
            var childPk = Sql.Quote(childMapping.PK.Name);

            var keys = new List<object>();
            var seen = new HashSet<object>();
            foreach (var child in Elements(relationship.Property.GetValue(element)))
            {
                relationship.ForeignKey.SetValue(child, Relationship.ConvertKey(pk, relationship.ForeignKey.PropertyType));
                relationship.Inverse?.SetValue(child, element);
                var key = childMapping.PK.GetValue(child);
                if (!Relationship.IsEmptyKey(key) && seen.Add(key))
                {
                    keys.Add(key);
                }
            }

            for (var start = 0; start < keys.Count; start += Sql.MaxParameters)
            {
                var chunk = keys.Skip(start).Take(Sql.MaxParameters).ToList();
                var args = new List<object> { pk };
                args.AddRange(chunk);
                conn.Execute("UPDATE " + table + " SET " + foreignKey + " = ? WHERE " + childPk
                    + " IN (" + Sql.Placeholders(chunk.Count) + ")", args.ToArray());
            }

            if (keys.Count == 0)
            {
                conn.Execute("UPDATE " + table + " SET " + foreignKey + " = NULL WHERE " + foreignKey + " = ?", pk);
            }
            else if (keys.Count < Sql.MaxParameters)
            {
                var args = new List<object> { pk };
                args.AddRange(keys);
                conn.Execute("UPDATE " + table + " SET " + foreignKey + " = NULL WHERE " + foreignKey + " = ? AND "
                    + childPk + " NOT IN (" + Sql.Placeholders(keys.Count) + ")", args.ToArray());
            }
            else
            {
                // Too many values for one statement: detach the linked rows not in the list by key.
                var linked = conn.Query(childMapping, "SELECT * FROM " + table + " WHERE " + foreignKey + " = ?", pk)
                    .Select(row => childMapping.PK.GetValue(row))
                    .Where(key => !seen.Contains(key))
                    .ToList();
                for (var start = 0; start < linked.Count; start += Sql.MaxParameters)
                {
                    var chunk = linked.Skip(start).Take(Sql.MaxParameters).ToArray();
                    conn.Execute("UPDATE " + table + " SET " + foreignKey + " = NULL WHERE " + childPk
                        + " IN (" + Sql.Placeholders(chunk.Length) + ")", chunk);
                }
            }
        }

        private static void DeleteRecursive(SQLiteConnection conn, object element, HashSet<object> visited)
        {
            if (!visited.Add(element))
            {
                return;
            }
            foreach (var relationship in Relationship.Of(element.GetType()))
            {
                if (!relationship.Has(CascadeOperation.CascadeDelete))
                {
                    continue;
                }
                var value = relationship.Property.GetValue(element);
                if (relationship.IsToMany)
                {
                    foreach (var child in Elements(value))
                    {
                        DeleteRecursive(conn, child, visited);
                    }
                }
                else if (value != null)
                {
                    DeleteRecursive(conn, value, visited);
                }
            }

            var mapping = conn.GetMapping(element.GetType());
            if (mapping.PK != null && !Relationship.IsEmptyKey(mapping.PK.GetValue(element)))
            {
                conn.Execute("DELETE FROM " + Sql.Quote(mapping.TableName) + " WHERE " + Sql.Quote(mapping.PK.Name) + " = ?",
                    mapping.PK.GetValue(element));
            }
        }

        /// <summary>
        /// The non-null elements of a list property, copied (so the caller may change the list).
        /// </summary>
        private static List<object> Elements(object list)
        {
            return list is IEnumerable items ? items.Cast<object>().Where(item => item != null).ToList() : new List<object>();
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
