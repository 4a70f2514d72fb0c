using Dorviro.Mobile.Storage.Core.Repositories;

namespace Dorviro.Mobile.Storage.Core.Services
{
    public interface IDatabaseService
    {
        /// <summary>
        /// Same constraint as IRepository: a class with a parameterless constructor.
        /// </summary>
        IRepository<TEntity> GetRepository<TEntity>() where TEntity : class, new();
    }
}
