/*
 * Signs a user in against the remote service when the device has internet access, or against the
 * locally saved identity when it does not, and signs out by clearing the stored identity and
 * returning to the login module. Online, a saved identity for a different username has its token
 * refreshed and the configured identity cleared before the new name is authenticated. A successful
 * result must match the platform's role, then replaces every saved identity and becomes the
 * "UserIdentity" configuration. Offline, the typed name and password are compared with the saved
 * identity. Message texts come from the "Login" translations, with English fallbacks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dorviro.Mobile.Storage.Core.Repositories;
using Dorviro.Mobile.Storage.Core.Services;
using System.Net.Http;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Core.Services;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Logic.Application.Login;
using Dorviro.Mobile.Core;
using Xamarin.Essentials;
using Xamarin.Forms;



namespace Dorviro.Mobile.Logic.Services
{
    public class LoginService
    {
        private readonly IConfigurationService _configurationService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IApplicationLoader _applicationLoader;
        private readonly IDatabaseService _databaseService;

        /// <summary>
        /// Set to true once a login starts for a username other than the saved one; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool DifferentUser { get; set; }

        public LoginService(IConfigurationService configurationService, IDatabaseService databaseService,
            IAuthenticationService authenticationService, IApplicationLoader applicationLoader)
        {
            _configurationService = configurationService;
            _authenticationService = authenticationService;
            _applicationLoader = applicationLoader;
            _databaseService = databaseService;
        }

        public async Task<bool> LoginAsync(string username, string password)
        {
            // These services are resolved on each call from the dependency resolver rather than
            // taken through the constructor.
            var translationService = DependencyResolver.Current.Get<ITranslationService>();
            var httpService = DependencyResolver.Current.Get<IHttpService>();
            var dialogService = DependencyResolver.Current.Get<Dorviro.Mobile.Core.Services.UI.IDialogService>();

            // Initialize has to run before the indexer is read. A missing translation comes back
            // as its own key, so comparing the result with the key is how a missing text is
            // detected and replaced by the English default.
            await translationService.Initialize("Login");
            var msgTransferError = translationService["lblDataNotSended"];
            if (msgTransferError == "lblDataNotSended")
                msgTransferError = "Transfer error! An error has ocurred during the transfer. Please try again later.";

            // Reads up to 10000 rows from offset 0 but uses only the first; a successful online
            // login deletes all rows before saving one, so normally at most one exists.
            IList<UserIdentity> savedIdentities = await _databaseService.GetRepository<UserIdentity>().GetAllAsync(10000, 0);
            var savedIdentity = savedIdentities.FirstOrDefault();

            if (HasConnection())
            {
                // The comparison ignores case, so a saved "Ana" and a typed "ana" count as the
                // same user and skip the refresh.
                if (savedIdentity != null && !savedIdentity.Username.Equals(username, StringComparison.CurrentCultureIgnoreCase))
                {
                    try
                    {
                        await _authenticationService.RefreshTokenAsync(savedIdentity);
                    }
                    catch (Exception e)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                        await dialogService.ShowMessage(msgTransferError + ". " + e.Message, "");
                        return false;
                    }
                    finally
                    {
                        // Because this is in finally, it runs after both a successful and a failed
                        // refresh, so even the early false return leaves the identity cleared and
                        // DifferentUser set.
                        _configurationService.Identity = null;
                        DifferentUser = true;
                    }
                }

                // The installed app version is sent along with the credentials.
                var identity = await _authenticationService.AuthenticateAsync(username, password, VersionTracking.CurrentVersion);
                if (identity != null)
                {
                    // iOS accepts only PhoneUser and Android only TabletUser; a mismatched role or
                    // any other platform returns false with no message and nothing saved.
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            if (identity.Role != RoleType.PhoneUser) return false;
                            break;
                        case Device.Android:
                            if (identity.Role != RoleType.TabletUser) return false;
                            break;
                        default:
                            return false;
                    }

                    var userRepo = _databaseService.GetRepository<UserIdentity>();
                    // Removing all rows before saving keeps a single stored identity, which the
                    // FirstOrDefault above relies on for the next login.
                    await userRepo.RemoveAllAsync();
                    await userRepo.SaveAsync(identity);
                    await _configurationService.SetConfiguration<UserIdentity>("UserIdentity", identity);

                    var currentIdentity = _configurationService.Identity;
                    // App Center reports are tagged with the username as typed.
                    Microsoft.AppCenter.AppCenter.SetUserId(username);
                    return true;
                }
            }
            else
            {
                // Offline mode
                var lblCredentialsNotVerified = translationService["lblCredentialsNotVerified"];
                if (lblCredentialsNotVerified == "lblCredentialsNotVerified")
                    lblCredentialsNotVerified = "You are offline. Cannot verify credentials";

                var offLineModeWarning = translationService["offLineModeWarning"];
                if (offLineModeWarning == "offLineModeWarning")
                    offLineModeWarning = "You are offline";

                if (savedIdentity != null)
                {
                    // Decrypts the stored HashedPassword value so it can be compared with the
                    // typed password.
                    var decryptedPassword = EncriptionService.DecryptRSA(savedIdentity.HashedPassword);
                    if (savedIdentity.Username.Equals(username, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Accepts either a plain match against the decrypted value or a stored
                        // value equal to the MD5 hash of the typed password.
                        if (decryptedPassword.Equals(password) || savedIdentity.HashedPassword.Equals(CalculateMD5Hash(password)))
                        {
                            await dialogService.ShowMessage(offLineModeWarning, "");
                            // Only the configuration is set here; the stored identity row is left
                            // as it was.
                            await _configurationService.SetConfiguration<UserIdentity>("UserIdentity", savedIdentity);
                            return true;
                        }
                    }
                }

                // Reached when there is no saved identity, the username differs, or neither
                // password check matches.
                await dialogService.ShowMessage(lblCredentialsNotVerified, "");
            }
            // Online, this is reached when authentication returns null; no message is shown in
            // that case.
            return false;
        }

        public async Task LogOffAsync()
        {
            // Clearing "UserIdentity" before navigating means the login module starts with no
            // identity configured.
            await _configurationService.SetConfiguration<object>("UserIdentity", null);
            await _applicationLoader.NavigateToModuleAsync<LoginModule>();
        }

        public string CalculateMD5Hash(string password)
        {
            return _authenticationService.CalculateMD5Hash(password);
        }

        public bool HasConnection()
        {
            // Only full internet access counts; any other NetworkAccess value, such as local-only
            // access, sends LoginAsync down the offline path.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
