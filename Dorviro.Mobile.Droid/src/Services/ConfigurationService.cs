using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Droid.Services
{
    /// <summary>
    /// Keeps the app's data in its data folder and its settings, each serialised as JSON under its key, in a file
    /// there; Configuration comes from the settings file shipped beside the app, or from one put in the data folder.
    /// </summary>
    public class ConfigurationService : Logic.Services.ConfigurationService
    {
        private const string ConfigurationFileName = "settings.json";
        private const string SettingsFileName = "configuration.json";

        private readonly object _settingsLock = new object();
        private readonly string _settingsPath;

        public ConfigurationService()
        {
            StoragePath = FileSystem.AppDataDirectory;
            _settingsPath = Path.Combine(StoragePath, SettingsFileName);
            var configurationPath = Path.Combine(StoragePath, ConfigurationFileName);
            Configuration = JsonConvert.DeserializeObject<Configuration>(File.ReadAllText(
                File.Exists(configurationPath) ? configurationPath : Path.Combine(AppContext.BaseDirectory, ConfigurationFileName)));
        }

        public override string StoragePath { get; }

        public override Task<TValue> GetConfiguration<TValue>(string key)
        {
            lock (_settingsLock)
            {
                return Task.FromResult(ReadSettings().TryGetValue(key, out var json)
                    ? JsonConvert.DeserializeObject<TValue>(json)
                    : default(TValue));
            }
        }

        public override Task SetConfiguration<TValue>(string key, TValue value)
        {
            lock (_settingsLock)
            {
                var settings = ReadSettings();
                settings[key] = JsonConvert.SerializeObject(value);
                File.WriteAllText(_settingsPath, JsonConvert.SerializeObject(settings));
            }

            return Task.CompletedTask;
        }

        private Dictionary<string, string> ReadSettings()
        {
            return File.Exists(_settingsPath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_settingsPath))
                : new Dictionary<string, string>();
        }
    }
}
