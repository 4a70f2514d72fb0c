/*
 * Builds a table of named colors from the GeneralSettings in App.Configuration at construction
 * time and copies the theme values into Xamarin.Essentials Preferences. The accent color fills
 * buttons, menus, titles and login colors, the background color fills page and modal backgrounds,
 * and the theme picks text and disabled-text colors. A configured background image is downloaded
 * in a main-thread callback, and its local path is stored as a preference. The named properties
 * and the indexer read from the table, and SetColor can overwrite entries afterwards.
 */
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Dorviro.Mobile.Storage.Core.Repositories;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Services
{
    public class ThemeService
    {
        #region Constants

        /// <summary>
        /// Hex color without a leading '#'. It is used for the accent, background and theme values
        /// when there are no settings, so the theme is then not "Dark" and the light text colors
        /// are chosen.
        /// </summary>
        private const string defaultColor = "15AD85";

        #endregion

        #region Fields

        /// <summary>
        /// Filled in Initialize with every key that the named properties read, plus
        /// TitleScreenColor, which is reachable only through the indexer.
        /// </summary>
        private IDictionary<string, Color> _template;
        private bool _initialized;
        private readonly IDatabaseService _databaseService;
        private readonly IDeviceService _deviceService;
        private readonly ISynchronizationService _synchronizationService;

        #endregion

        #region Properties

        public Color ButtonModalColor => this["ButtonModalColor"];
        public Color ButtonScreenColor => this["ButtonScreenColor"];
        public Color ButtonTextColor => this["ButtonTextColor"];
        public Color LoginBackgroundColor => this["LoginBackgroundColor"];
        public Color LoginTextColor => this["LoginTextColor"];
        public Color ModalBackgroundColor => this["ModalBackgroundColor"];
        public Color PrincipalMenuBackgroundColor => this["PrincipalMenuBackgroundColor"];
        public Color PrincipalMenuLineColor => this["PrincipalMenuLineColor"];
        public Color TextColor => this["TextColor"];
        public Color TitleModalColor => this["TitleModalColor"];
        public Color DisabledTextColor => this["DisabledTextColor"];
        public Color PageBackgroundColor => this["PageBackgroundColor"];
        public Color LeftTextColor => this["LeftTextColor"];
        public Color AccentColor => this["AccentColor"];

        public Color BackgroundColor => this["BackgroundColor"];

        #endregion

        /// <summary>
        /// A key that is not in the table throws KeyNotFoundException.
        /// </summary>
        public Color this[string key]
        {
            get { return _template[key]; }
        }

        public void SetColor(string colorToSet, string colorHexValue)
        {
            // Adds the key or replaces its existing color; the hex string is parsed by
            // Color.FromHex.
            _template[colorToSet] = Color.FromHex(colorHexValue);
        }

        public void Reset()
        {
            // Clears a static flag on HealthWarningTemplate and this instance's flag; the color
            // table is not rebuilt.
            HealthWarningTemplate.TakeActivityImage = false;
            _initialized = false;

        }

        public ThemeService(IDatabaseService databaseService, IDeviceService deviceService, ISynchronizationService synchronizationService)
        {
            _databaseService = databaseService;
            _deviceService = deviceService;
            _synchronizationService = synchronizationService;

            // Colors are fixed from App.Configuration as it stands when the service is created;
            // later changes reach the table only through SetColor.
            Initialize();
        }

        private void Initialize()
        {
            string accentColor = defaultColor,
                   backgroundColor = defaultColor,
                   theme = defaultColor;
            GeneralSettings settings = App.Configuration;
            if (settings != null)
            {
                // A missing theme counts as "Dark", which stores the dark text color #263238 and
                // the light disabled color #cfd8dc.
                theme = settings.Theme ?? "Dark";
                Preferences.Set("TextColor", theme == "Dark" ? "#263238 " : "#fafafa");
                backgroundColor = settings.BackgroundColor ?? defaultColor;
                Preferences.Set("BackgroundColor", backgroundColor);
                accentColor = settings.AccentColor ?? defaultColor;
                Preferences.Set("AccentColor", accentColor);
                Preferences.Set("Theme", theme);
                Preferences.Set("FrameTranslucid", settings.FrameTranslucid);

                if (!string.IsNullOrEmpty(settings.BackgroundImage))
                {
                    // The download is queued on the main thread, so the constructor returns before
                    // it finishes and any failure is only tracked, never thrown.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Without the backend the copy downloaded before stays.
                        try
                        {
                            var persistedPath = await _synchronizationService.DownloadImageResource(settings.BackgroundImage, "BackgroundImage");
                            // An empty result leaves the previously stored image path in place.
                            if (!string.IsNullOrEmpty(persistedPath))
                            {
                                Preferences.Set("BackgroundImageSource", persistedPath);
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }
                    });
                }
            }

            // A new table is created on each call, so colors set earlier through SetColor are
            // discarded.
            _template = new Dictionary<string, Color>();

            // For example, theme "Light" with accent "FF0000" gives red buttons, menus and titles,
            // text #fafafa and disabled text #e0e0e0.
            Color textColor = theme == "Dark" ? Color.FromHex("#263238") : Color.FromHex("#fafafa");
            _template["ButtonModalColor"] = Color.FromHex(accentColor);
            _template["ButtonScreenColor"] = Color.FromHex(accentColor);
            _template["LoginBackgroundColor"] = Color.FromHex(accentColor);
            _template["ModalBackgroundColor"] = Color.FromHex(backgroundColor);
            _template["PrincipalMenuBackgroundColor"] = Color.FromHex(accentColor);
            _template["PrincipalMenuLineColor"] = Color.FromHex(accentColor);
            _template["TextColor"] = textColor;
            _template["TitleModalColor"] = Color.FromHex(accentColor);
            _template["TitleScreenColor"] = Color.FromHex(accentColor);
            _template["DisabledTextColor"] = theme == "Dark" ? Color.FromHex("#cfd8dc") : Color.FromHex("#e0e0e0");
            _template["BackgroundColor"] = Color.FromHex(backgroundColor);
            _template["LoginTextColor"] = Color.FromHex(accentColor);
            _template["ButtonTextColor"] = textColor;
            _template["PageBackgroundColor"] = Color.FromHex(backgroundColor);
            _template["LeftTextColor"] = textColor;
            _template["AccentColor"] = Color.FromHex(accentColor);
        }
    }
}
