/*
 * Declares authentication calls that return a UserIdentity: signing in with credentials and a
 * version string, refreshing a token, and hashing a password.
 */
using Dorviro.Mobile.Data.Entities.Models;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Remote.Core.Services
{
    public interface IAuthenticationService
    {
        Task<UserIdentity> AuthenticateAsync(string username, string password, string version);

        Task<UserIdentity> RefreshTokenAsync(UserIdentity userIdentity);
        /// <summary>
        /// Overload with no argument, so the implementation supplies the identity to refresh.
        /// </summary>
        Task<UserIdentity> RefreshTokenAsync();

        string CalculateMD5Hash(string password);
    }
}
