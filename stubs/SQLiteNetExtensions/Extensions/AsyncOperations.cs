// Stand-in for SQLiteNetExtensionsAsync's extension methods (assembly SQLiteNetExtensions): the calls
// SqliteRepository makes, each run in one transaction on the async connection's own connection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class AsyncOperations
    {
        public static async Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection connection, Expression<Func<T, bool>> filter, bool recursive)
            where T : new()
        {
            List<T> result = null;
            await connection.RunInTransactionAsync(db =>
            {
                result = (filter == null ? db.Table<T>() : db.Table<T>().Where(filter)).ToList();
                foreach (var element in result)
                {
                    ChildOperations.GetChildren(db, element, recursive);
                }
            });
            return result;
        }

        public static async Task<T> FindWithChildrenAsync<T>(this SQLiteAsyncConnection connection, object primaryKey, bool recursive)
            where T : new()
        {
            var result = default(T);
            await connection.RunInTransactionAsync(db =>
            {
                result = db.Find<T>(primaryKey);
                if (result != null)
                {
                    ChildOperations.GetChildren(db, result, recursive);
                }
            });
            return result;
        }

        /// <summary>
        /// This always writes the children in every CascadeInsert list and takes no recursive
        /// argument, unlike SQLiteNetExtensions, where a call that is not recursive writes only the
        /// element and its relationship keys.
        /// </summary>
        public static Task InsertOrReplaceWithChildrenAsync(this SQLiteAsyncConnection connection, object element)
        {
            return connection.RunInTransactionAsync(db => ChildOperations.InsertOrReplace(db, element));
        }

        public static Task DeleteAsync(this SQLiteAsyncConnection connection, object element, bool recursive)
        {
            return connection.RunInTransactionAsync(db => ChildOperations.Delete(db, element, recursive));
        }

        public static Task DeleteAllAsync(this SQLiteAsyncConnection connection, IEnumerable elements, bool recursive)
        {
            return connection.RunInTransactionAsync(db =>
            {
                foreach (var element in elements)
                {
                    ChildOperations.Delete(db, element, recursive);
                }
            });
        }
    }
}
