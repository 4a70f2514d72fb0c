using System.Threading.Tasks;
using Dorviro.Mobile.Core.Models;

namespace Dorviro.Mobile.Core.Services
{
    public interface IConfigurationService
    {
        string StoragePath { get; }

        bool IsAuthenticated { get; }

        IUserIdentity Identity { get; set; }

        /// <summary>
        /// Reads and writes are both async and must be awaited before use.
        /// </summary>
        Task<TValue> GetConfiguration<TValue>(string key);

        Task SetConfiguration<TValue>(string key, TValue value);
    }
}
