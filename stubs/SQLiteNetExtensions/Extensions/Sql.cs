// Stand-in for SQLiteNetExtensions (not served here): quoting of the table and column names in
// the SQL the stand-in writes ("Transaction", "From" and "To" are SQL keywords).
using System.Linq;
using System.Reflection;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    internal static class Sql
    {
        /// <summary>
        /// The most values put in one statement (SQLite's oldest limit on parameters is 999).
        /// </summary>
        public const int MaxParameters = 900;

        public static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The column name of a mapped property (it differs from the property name under [Column]).
        /// </summary>
        public static string Column(TableMapping mapping, PropertyInfo property)
        {
            return mapping.FindColumnWithPropertyName(property.Name)?.Name ?? property.Name;
        }

        public static string Placeholders(int count)
        {
            return string.Join(",", Enumerable.Repeat("?", count));
        }
    }
}
