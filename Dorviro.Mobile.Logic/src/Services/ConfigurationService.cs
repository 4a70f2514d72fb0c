namespace Dorviro.Mobile.Logic.Services
{
    using System;

    using Dorviro.Mobile.Core.Models;
    using Dorviro.Mobile.Core.Services;
    using Dorviro.Mobile.Data.Entities.Models;

    public abstract class ConfigurationService : IConfigurationService
    {
        private IUserIdentity _impersonatedIdentity;

        public abstract string StoragePath { get; }

        public abstract System.Threading.Tasks.Task<TValue> GetConfiguration<TValue>(string key);
        public abstract System.Threading.Tasks.Task SetConfiguration<TValue>(string key, TValue value);

        public bool IsAuthenticated
        {
            get { return Identity != null && Identity.ExpiresIn > DateTimeOffset.Now; }
        }

        public Configuration Configuration { get; protected set; }

        public IUserIdentity Identity
        {
            // A set override wins; otherwise the identity is read from stored settings under the
            // key "UserIdentity" that sign-in writes, blocking until the read completes.
            get { return _impersonatedIdentity ?? System.Threading.Tasks.Task.Run(async () => await GetConfiguration<UserIdentity>("UserIdentity")).Result; }
            // This only sets the override and stores nothing; assigning null falls back to the
            // stored identity.
            set { _impersonatedIdentity = value; }
        }

        public Uri ServiceUrl => new Uri(Configuration.ServiceUrl);
    }
}
