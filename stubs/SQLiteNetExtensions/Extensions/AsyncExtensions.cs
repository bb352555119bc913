// Stand-in for SQLiteNetExtensions.Async (not served here): the async extension methods on
// SQLiteAsyncConnection that the app calls (SARepository.cs). Each runs the synchronous work of
// SQLiteNetExtensions.Extensions on the thread pool under the connection's lock, and never
// captures the caller's synchronization context (the app waits on these from the UI thread).
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class AsyncExtensions
    {
        public static Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection conn,
            Expression<Func<T, bool>> filter = null, bool recursive = false)
            where T : new()
        {
            return Locked(conn, c => c.GetAllWithChildren(filter, recursive));
        }

        /// <summary>
        /// Fails with InvalidOperationException when no row has the key.
        /// </summary>
        public static Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object pk, bool recursive = false)
            where T : new()
        {
            return Locked(conn, c => c.GetWithChildren<T>(pk, recursive));
        }

        public static Task InsertWithChildrenAsync(this SQLiteAsyncConnection conn, object element, bool recursive = false)
        {
            return Locked(conn, c =>
            {
                c.InsertWithChildren(element, recursive);
                return true;
            });
        }

        public static Task UpdateWithChildrenAsync(this SQLiteAsyncConnection conn, object element)
        {
            return Locked(conn, c =>
            {
                c.UpdateWithChildren(element);
                return true;
            });
        }

        /// <summary>
        /// The two-argument form; sqlite-net's own DeleteAsync(object) deletes just the row.
        /// </summary>
        public static Task DeleteAsync(this SQLiteAsyncConnection conn, object element, bool recursive)
        {
            return Locked(conn, c =>
            {
                c.Delete(element, recursive);
                return true;
            });
        }

        private static Task<TResult> Locked<TResult>(SQLiteAsyncConnection conn, Func<SQLiteConnection, TResult> work)
        {
            return Task.Run(() =>
            {
                var c = conn.GetConnection();
                using (c.Lock())
                {
                    return work(c);
                }
            });
        }
    }
}
