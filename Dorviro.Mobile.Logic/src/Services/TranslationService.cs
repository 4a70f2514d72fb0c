/*
 * Looks up interface texts loaded from InterfaceField records, first trying an entry for the
 * current screen and field, then an entry for the field on any screen, and finally the key itself.
 * Initialize has to run first, since it sets the screen and loads all records into memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Storage.Core.Services;
using Dorviro.Mobile.Storage.Core.Repositories;
using System.Threading.Tasks;
using Dorviro.Mobile.Data.Entities.Models;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Logic.Services
{
    public class TranslationService : ITranslationService
    {
        private readonly IDatabaseService _databaseService;
        private IList<InterfaceField> _resources;
        private string _screenKey;

        public TranslationService(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public string this[string key]
        {
            get
            {
                // Uses the screen key from the most recent Initialize call.
                return GetTranslation(key, _screenKey);
            }
        }

        public async Task Initialize(string screenKey)
        {
            _screenKey = screenKey;

            var resourceRepository = _databaseService.GetRepository<InterfaceField>();
            var resources = await resourceRepository.GetAllAsync();
            _resources = resources.ToList();
        }

        public string GetTranslation(string fieldKey, string screenKey)
        {
            // Before Initialize has loaded anything, every lookup returns the key unchanged.
            if (_resources == null) return fieldKey;

            var resource = _resources.FirstOrDefault(o => o.ScreenKey == screenKey && o.FieldKey == fieldKey);
            // A matching entry with a null TextValue gives an empty string rather than the key.
            if (resource != null) return resource.TextValue ?? "";

            resource = _resources.FirstOrDefault(o => (o.FieldKey == fieldKey));
            if (resource != null) return resource.TextValue ?? "";

            // A null key gives an empty string.
            return fieldKey ?? "";
        }
    }
}
