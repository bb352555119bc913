/*
 * Carries report filters and computed totals as plain properties, plus a static helper that shuts
 * down the app's shared database connection.
 */
using System;

namespace SmartAccount.Models
{
    public class RepClass
    {
        public string CurrGroup { set; get; }
        public string TrType { set; get; }
        public string currency { set; get; }
        public DateTime _fromDate { set; get; }
        public DateTime _toDate { set; get; }
        public string _searchName { set; get; }
        public string _initbal { set; get; }

        public string debitTotal { set; get; }

        public string creditTotal { set; get; }

        public string diffDC { set; get; }

        public string _currentBal { set; get; }


        /// <summary>
        /// Closes and disposes the connection, clears the SQLite async pool, then forces garbage
        /// collection and finalizers to release handles.
        /// </summary>
        public static void _closeDB()
        {
            App.Database.database.GetConnection().Close();
            App.Database.database.GetConnection().Dispose();
            SQLite.SQLiteAsyncConnection.ResetPool();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
