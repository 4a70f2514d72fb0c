using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Services;

namespace Dorviro.Mobile.Remote.Services
{
    /// <summary>
    /// Signs in and renews the access token. The identity lives where LoginService keeps it: the
    /// "UserIdentity" setting and the UserIdentity table.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        private const string IdentityKey = "UserIdentity";

        private readonly IHttpService _httpService;
        private readonly IConfigurationService _configurationService;
        private readonly IDatabaseService _databaseService;

        public AuthenticationService(IHttpService httpService, IConfigurationService configurationService, IDatabaseService databaseService)
        {
            _httpService = httpService;
            _configurationService = configurationService;
            _databaseService = databaseService;
        }

        /// <summary>
        /// Null when the server refuses the credentials (401); any other failure, such as "500" for
        /// an inactive user, is thrown to the caller.
        /// </summary>
        public async Task<UserIdentity> AuthenticateAsync(string username, string password, string version)
        {
            try
            {
                return await _httpService.PostAsync<object, UserIdentity>("api/v1/users/authenticate", new { username, password, version });
            }
            catch (HttpRequestException e) when (e.Message.StartsWith("401"))
            {
                return null;
            }
        }

        /// <summary>
        /// Renews the given identity's token and stores the renewed identity as the signed-in one.
        /// </summary>
        public async Task<UserIdentity> RefreshTokenAsync(UserIdentity userIdentity)
        {
            var identity = await _httpService.PostAsync<UserIdentity, UserIdentity>("api/v1/users/refresh", userIdentity);

            var userRepo = _databaseService.GetRepository<UserIdentity>();
            await userRepo.RemoveAllAsync();
            await userRepo.SaveAsync(identity);
            await _configurationService.SetConfiguration(IdentityKey, identity);

            return identity;
        }

        public async Task<UserIdentity> RefreshTokenAsync()
        {
            return await RefreshTokenAsync(await _configurationService.GetConfiguration<UserIdentity>(IdentityKey));
        }

        /// <summary>
        /// Lower-case hex of the MD5 of the UTF-8 password, as the server's hashedPassword.
        /// </summary>
        public string CalculateMD5Hash(string password)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
            }
        }
    }
}
