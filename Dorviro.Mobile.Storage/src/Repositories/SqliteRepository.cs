/*
 * Implements the generic repository for one entity type on SQLite. Reads and deletes go through an
 * asynchronous connection opened on the file path of the injected synchronous connection, and
 * Count opens its own short-lived synchronous connection. The calls named WithChildren come from
 * SQLite-Net Extensions and read or write related entities recursively. Save and the list overload
 * of SaveAsync write only each item's own row.
 */
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Storage.Core.Repositories;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Storage.Repositories
{
    public class SqliteRepository<TEntity>: IRepository<TEntity>
        where TEntity: class, new()
    {
        private static readonly AsyncLock Mutex = new AsyncLock();
        private readonly SQLiteConnection _db;
        private readonly SQLiteAsyncConnection _dbAsync;

        public SqliteRepository(SQLiteConnection db)
        {
            _db = db;
            // The asynchronous connection shares only the file path with the injected connection,
            // not the connection object. The true flag stores DateTime values as ticks.
            _dbAsync = new SQLiteAsyncConnection(_db.DatabasePath, true);
        }

        public async Task<int> Count(Func<TEntity, bool> where = null)
        {
            var result = 0;
            // The using block closes this connection after counting. A null filter counts every
            // row. Otherwise the delegate is applied in memory to each row the table query
            // returns.
            using (var db = new SQLiteConnection(_db.DatabasePath, true))
            {
                if (where == null)
                {
                    result = db.Table<TEntity>().Count();
                }
                else
                {
                    result = db.Table<TEntity>().Count(where);
                }
            }

            return result;
        }

        public async Task<IList<TEntity>> GetAllAsync(int take = 10000, int skip = 0, Expression<Func<TEntity, bool>> where = null)
        {
            // Returns the matching rows with their children loaded recursively, skipping skip rows
            // and keeping at most take.
            var result =  await _dbAsync.GetAllWithChildrenAsync(where, true);
            // Paging runs after the whole match is loaded. With 12,000 rows and the defaults
            // skip=0 and take=10000, all 12,000 rows are read with their children and the first
            // 10,000 are kept.
            return result.Skip(skip).Take(take).ToList();
        }

        public async Task<TEntity> GetAsync<TKey>(TKey id)
        {
            // Finds the row by primary key and loads its related entities recursively.
            return await _dbAsync.FindWithChildrenAsync<TEntity>(id, true);
        }

        public async Task RemoveAllAsync()
        {
            await _dbAsync.DeleteAllAsync<TEntity>();
        }

        public async Task RemoveAsync<TKey>(TKey id)
        {
            await _dbAsync.DeleteAsync<TEntity>(id);
        }

        public async Task RemoveAsync(TEntity item)
        {
            // Unlike the key overloads, this call passes true as the recursive flag.
            await _dbAsync.DeleteAsync(item, true);
        }

        public async Task RemoveAsync<TKey>(IEnumerable<TKey> list)
        {
            // Each key is deleted by its own awaited call, one after another. An empty list does
            // nothing.
            foreach (var id in list)
            {
                await _dbAsync.DeleteAsync<TEntity>(id);
            }
        }

        public async Task SaveAsync(TEntity item)
        {
            // Writes the item together with its related children, while Save below writes only the
            // item's row.
            await _dbAsync.InsertOrReplaceWithChildrenAsync(item).ConfigureAwait(false);
        }
        public async Task Save(TEntity item)
        {
           await _dbAsync.InsertOrReplaceAsync(item).ConfigureAwait(false);
        }

        public async Task SaveAsync(IEnumerable<TEntity> list)
        {
            foreach (var item in list)
            {
                // Items are written one at a time without children, unlike the single-item
                // SaveAsync.
                await _dbAsync.InsertOrReplaceAsync(item).ConfigureAwait(false);
            }
        }
    }
}
