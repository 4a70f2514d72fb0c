using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Storage.Core.Repositories
{
    public interface IRepository<TEntity> where TEntity : class, new()
    {
        /// <summary>
        /// By default at most 10000 rows from the start; a null filter means no filtering.
        /// </summary>
        Task<IList<TEntity>> GetAllAsync(int take = 10000, int skip = 0, Expression<Func<TEntity, bool>> filter = null);

        Task<TEntity> GetAsync<TKey>(TKey id);

        /// <summary>
        /// Takes a Func, not an Expression like GetAllAsync's filter.
        /// </summary>
        Task<int> Count(Func<TEntity, bool> where = null);

        Task SaveAsync(TEntity item);

        Task SaveAsync(IEnumerable<TEntity> items);

        Task Save(TEntity item);

        Task RemoveAsync(TEntity item);

        Task RemoveAllAsync();
    }
}
