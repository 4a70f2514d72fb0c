/*
 * Hosts its content either directly or inside a Sharpnado MaterialFrame, a choice made once in the
 * constructor from a stored preference. MyContent is the XAML content property, and its setter
 * places the view in the right container. The bindable IsAcrylic (default true) and the
 * constructor both call SetTheme. SetTheme picks an acrylic blur or a plain frame theme and
 * matches it to the app's requested dark or light theme. Since the preference is only read at
 * construction, changing it affects only frames created later.
 */
using System;

using Dorviro.Mobile.Core.Models;

using Sharpnado.MaterialFrame;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Custom frame.
    /// </summary>
    [ContentProperty("MyContent")]
    public class CustomFrame: ContentView
    {
        /// <summary>
        /// Created only in translucent mode; it stays null otherwise, and SetTheme checks for this.
        /// </summary>
        MaterialFrame frame;
        bool translucent;

        public View myContent;
        public View MyContent
        {
            set
            {
                myContent = value;
                // Content is rebuilt on every assignment. The constructor has already decided the
                // mode and built the frame by the time XAML assigns content.
                updateContent();
            }
            get { return myContent; } }

        public static readonly BindableProperty IsAcrylicProperty =
            BindableProperty.Create("IsAcrylic", typeof(bool), typeof(CustomFrame), true, BindingMode.TwoWay, null,
                                    (obj, old, newV) =>
                                    {
                                        CustomFrame control = obj as CustomFrame;

                                        // Any new value that is neither a bool nor null returns
                                        // before the casts.
                                        if (!(newV is bool) && newV != null)
                                            return;

                                        bool oldVal = (bool)old;
                                        bool newVal = (bool)newV;

                                        control?.IsAcrilicChanged(oldVal, newVal);
                                    });

        void IsAcrilicChanged(bool oldIsAcrilic, bool newIsAcrilic)
        {
            SetTheme();
        }

        /// <summary>
        /// Gets or sets a value indicating this frame can draw a effect.
        /// </summary>
        /// <value><c>true</c> if is acrylic; otherwise, <c>false</c>.</value>
        public bool IsAcrylic
        {
            get => (bool)GetValue(IsAcrylicProperty);
            set => SetValue(IsAcrylicProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Dorviro.Mobile.Infrastructure.CustomControls.CustomFrame"/> class.
        /// </summary>
        public CustomFrame()
        {
            // Left 15, top 10, right 15 and bottom 5.
            Margin = new Thickness(15, 10, 15, 5);

            // With no stored preference, the default false selects the plain, non-translucent
            // mode.
            translucent = Preferences.Get(Constants.FrameTranslucid, false);

            if (translucent)
            {
                frame = new MaterialFrame();
                frame.MaterialTheme = MaterialFrame.Theme.AcrylicBlur;

                // The frame has square corners on Android and a radius of 20 on other platforms.
                if (Device.RuntimePlatform == Device.Android)
                    frame.CornerRadius = 0;
                else
                    frame.CornerRadius = 20;

                // The property-changed callback does not run for the default IsAcrylic value, so
                // the initial theme has to be applied here.
                SetTheme();
            }
            else
                this.BackgroundColor = Color.Transparent;

        }

        void updateContent()
        {
            // In translucent mode the frame becomes this view's content and holds the user's view;
            // otherwise the view is placed directly.
            if (translucent)
            {
                this.Content = frame;
                frame.Content = myContent;
            }
            else
                this.Content = myContent;
        }

        /// <summary>
        /// Sets the theme.
        /// </summary>
        void SetTheme()
        {
            // Without the frame, which happens when the preference is off, IsAcrylic changes have
            // no visible effect.
            if (frame == null)
                return;

            if (IsAcrylic)
            {
                if (frame.MaterialTheme != MaterialFrame.Theme.AcrylicBlur)
                    frame.MaterialTheme = MaterialFrame.Theme.AcrylicBlur;

                // The requested theme name is lowercased and compared with "dark". Light and
                // unspecified both fall to the light blur style.
                switch (AppInfo.RequestedTheme.ToString().ToLowerInvariant())
                {
                    case "dark":
                        frame.MaterialBlurStyle = MaterialFrame.BlurStyle.Dark;
                        break;
                    default:
                        frame.MaterialBlurStyle = MaterialFrame.BlurStyle.Light;
                        break;
                }
            }
            else
            {
                // With acrylic off, the frame switches to an opaque dark or light theme chosen by
                // the same test.
                switch (AppInfo.RequestedTheme.ToString().ToLowerInvariant())
                {
                    case "dark":
                        frame.MaterialTheme = MaterialFrame.Theme.Dark;
                        break;
                    default:
                        frame.MaterialTheme = MaterialFrame.Theme.Light;
                        break;
                }
            }
        }
    }
}
