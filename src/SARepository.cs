using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SmartAccount.Models;
using SQLite;
using SQLiteNetExtensions.Exceptions;
using SQLiteNetExtensionsAsync.Extensions;

namespace SmartAccount
{
    /// <summary>
    /// Generic data access over the shared SmartAccountDB connection; most methods return the
    /// SQLite task unawaited, so errors surface at the caller.
    /// </summary>
    public class SARepository<T> where T : new()
    {
        protected readonly SmartAccountDB _context;
        public SARepository(SmartAccountDB context)
        {
            _context = context;
        }
        
        public Task<List<T>> GetAllAsync()
        {
            return _context.database.Table<T>().ToListAsync();
        }
        //-------------------------------------------------
        public Task<List<T>> GetAllWithChildAsync()
        {
            return _context.database.GetAllWithChildrenAsync<T>();
        }


        //-----------------------
        /// <summary>
        /// Loads all entries on all tables that matches the specific filter.
        /// and stops on first level
        /// </summary>
        public Task<List<T>> GetAllWhereChildAsync(Expression<Func<T, bool>> predicate)
        {
            return _context.database.GetAllWithChildrenAsync(predicate);
        }
        public Task<List<T>> GetAllWhereChildAsyncRec(Expression<Func<T, bool>> predicate)
        {
            return _context.database.GetAllWithChildrenAsync(predicate,true);
        }

        public Task<T> GetAsync(Expression<Func<T, bool>> predicate)
        {
            return _context.database.Table<T>().Where(predicate).FirstOrDefaultAsync();
        }
        public Task<List<T>> GetALLWhereAsync(Expression<Func<T, bool>> predicate)
        {
            return _context.database.Table<T>().Where(predicate).ToListAsync();
        }
        //-------------------------
        /// <summary>
        /// Loads an entry with given Id on all tables which have a relationship with it, and on first level
        /// </summary>
        public Task<T> GetWithChildAsync(int Id)
        {
            return _context.database.GetWithChildrenAsync<T>(Id);
        }
        //-------------------------
        /// <summary>
        /// used to insert or update record in selected table
        /// </summary>
        public Task<int> SaveAsync(int Id, T entity)
        {
            // Id 0 means a record not yet inserted; any other value is treated as an existing row
            // and updated, so a nonzero Id with no row in the table changes nothing.
            if (Id != 0)
                return _context.database.UpdateAsync(entity);
            else
                return _context.database.InsertAsync(entity);
        }
        //------------------------
        /// <summary>
        /// used to insert or update record in selected table with FIRST LEVEL RELATIONAL DATA CHANGE
        /// </summary>
        public Task SaveWithChildAsync(int Id, T entity)
        {
            // Same Id rule as SaveAsync, but relations on the entity are written too, one level
            // deep.
            if (Id != 0)
                return _context.database.UpdateWithChildrenAsync(entity);
            else
                return _context.database.InsertWithChildrenAsync(entity);
        }

        //-------------------------
        /// <summary>
        /// used to insert new data with all children data, in selected table and FIRST LEVEL
        /// </summary>
        public Task InsertWithChildAsync(T entity)
        {
            return _context.database.InsertWithChildrenAsync(entity);

        }
        //-------------------------
        /// <summary>
        /// used to insert a new record in selected table
        /// </summary>
        public Task<int> SaveEntityAsync(T entity)
        {
            return _context.database.InsertAsync(entity);
        }

        //------------------------
        /// <summary>
        /// used to insert new data with all children data, in selected table(without FIRST LEVEL) AND ALSO ALL OTHER LEVELS WHICH ARE CHECKED (RECURSIVE)
        /// </summary>
        public Task SaveRecursiveWithChildAsync(T entity)
        {
            // Passing true makes the insert also cascade through related children on deeper
            // levels.
            return _context.database.InsertWithChildrenAsync(entity, true);
        }

        //------------------------
        /// <summary>
        /// used to Update data with Childs(first level) in selected table 
        /// </summary>
        public Task UpdateWithChildAsync(T entity)
        {
            return _context.database.UpdateWithChildrenAsync(entity);
        }


        //-------------------------
        #region Recusrsive
        /// <summary>
        /// Loads all entries with their children on all levels.
        /// </summary>
        public Task<List<T>> GetRAllEcursiveWithChildAsync()
        {
            // A null filter loads every row, with relations followed on all levels.
            return _context.database.GetAllWithChildrenAsync<T>(null, recursive: true);
        }

        /// <summary>
        /// Retrieves an instance from the database given its id.
        /// </summary>
        public Task<T> GetREcursiveWithChildAsync(int Id)
        {
            return _context.database.GetWithChildrenAsync<T>(Id, recursive: true);
        }
        #endregion
        //-------------------------
        /// <summary>
        /// Updates an entry in the table
        /// </summary>
        public Task<int> UpdateAsync(T entity)
        {
            return _context.database.UpdateAsync(entity);
        }

        public Task<int> DelAsync(T entity)
        {
            return _context.database.DeleteAsync(entity);
        }

        public Task DelAsyncrec(T entity)
        {
            // Passing true makes the delete cascade to related records.
            return _context.database.DeleteAsync(entity, true);
        }
        public Task<int> DelEntyAsync(Expression<Func<T, bool>> predicate)
        {
            // Deletes every row matching the predicate in one call, not just the first.
            return _context.database.Table<T>().DeleteAsync(predicate);
        }
        /// <summary>
        /// Result row for the raw queries below; only the selected columns are filled, so RegionId
        /// stays null for group names.
        /// </summary>
        public class GetName
        {
            public int? RegionId { get; set; }
            public string Name { get; set; }
        }
        public async Task<List<GetName>> Getname(int id)
        {
            var querynam = "SELECT Name,RegionId FROM User WHERE Id = ?";
            var name = await _context.database.QueryAsync<GetName>(querynam, id).ConfigureAwait(false);
            var queryreg = "SELECT Name FROM Region WHERE Id = ?";
            // name[0] assumes the user Id exists; an unknown Id gives an empty list and this
            // indexing throws.
            if (name[0].RegionId != null)
            {
                var region =
                await _context.database.QueryAsync<GetName>(queryreg, name[0].RegionId).ConfigureAwait(false);
                // Appends the region to the user name, e.g. "Ali" with region "North" becomes
                // "Ali(North)".
                name[0].Name += "(" + region[0].Name + ")";
            }
            return name;
        }

        public async Task<List<GetName>> GetGroupName(int id)
        {
            // Ids of 0 or below return null rather than an empty list, so callers must check for
            // null.
            if (id > 0)
            {
                var querynam = "SELECT Name FROM UserGroup WHERE Id = ?";
                var name = await _context.database.QueryAsync<GetName>(querynam, id).ConfigureAwait(false);
                return name;
            }
            else
                return null;



        }


        public async Task<List<AccountDetails>> GetLastDate(List<Account> accounts)
        {

            try
            {
                List<AccountDetails> rec = new List<AccountDetails>();
                foreach (var i in accounts)
                {
                    // Latest transaction with a positive credit for the account's user and
                    // currency; null when there is none.
                    var da = await _context.database.Table<Transaction>()
                        .Where(a => a.UserId == i.UserId
                        && a.CurrencyId == i.CurrencyId
                        && a.Credit > 0)
                        .OrderByDescending(e => e.TranDate)
                        .FirstOrDefaultAsync();

                    // Copies the account fields into a details record and adds LastDate, e.g. a
                    // TranDate of 5 March 2024 becomes "2024/03/05", or null with no credit.
                    var p = new AccountDetails
                    {
                        Id = i.Id,
                        AccBalance = i.AccBalance,
                        AccOpenDate = i.AccOpenDate,
                        LabelColor = i.LabelColor,
                        User = i.User,
                        UserId = i.UserId,
                        Currency = i.Currency,
                        Owner = i.Owner,
                        CurrencyId = i.CurrencyId,
                        LastDate =
                         (da != null) ? da.TranDate.ToString("yyyy/MM/dd") : null
                    };
                    rec.Add(p);
                }
                return rec;
            }
            catch { }
            return null;

        }







    }
}
