/*
 * Builds a full-screen layered page background whose single content cell holds the page content.
 * Layers are added bottom to top: an optional cached background image from preferences, a gradient
 * overlay whose opacity depends on a translucency preference, then a ContentPresenter. When the
 * app configuration enables warnings, a second grid row is added below the content. That row shows
 * a health warning as either a text label or an image loaded from the local Content table. Its
 * height is derived from the screen height and a configured percentage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Graphics;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;

using Dorviro.Mobile.Logic.Application.Helpers;
using GeneralSettings = Dorviro.Mobile.Data.Entities.Models.GeneralSettings;

namespace Dorviro.Mobile.Logic.Application.Shared.Templates
{
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class HealthWarningTemplate : Grid
    {
        readonly GeneralSettings _settings;
        public static bool TakeActivityImage = false;
        /// <summary>
        /// The parameterless constructor gives non-centred content that stretches to fill the cell.
        /// </summary>
        public HealthWarningTemplate() : this(false)
        {
        }

        public HealthWarningTemplate(bool isCentered)
        {
            BackgroundColor = Color.FromHex("#ABB0B1");
          var themeService = DependencyResolver.Current.Get<ThemeService>();
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            ColumnSpacing = 0;
            RowSpacing = 0;

            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // An empty or missing preference skips the background image layer entirely, leaving
            // only the gradient behind the content.
            var imagePath = Xamarin.Essentials.Preferences.Get(Constants.BackgroundImage, string.Empty);
            if (!string.IsNullOrEmpty(imagePath))
            {
                var absoluteLayout = new AbsoluteLayout();
                var background = new Infrastructure.CustomControls.CustomCachedImage
                {
                    Source = imagePath,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // Proportional flags with bounds (0,0,1,1) make the image cover the whole absolute
                // layout regardless of screen size.
                AbsoluteLayout.SetLayoutFlags(background, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(background, new Xamarin.Forms.Rectangle(0,0,1,1));
                
                absoluteLayout.Children.Add(background);
                Children.Add(absoluteLayout);
            }

            var backgroundFrame = new SfGradientView();

            // The overlay is nearly opaque (0.9) by default and drops to 0.2 only when the
            // translucency preference is set, letting the background image show through.
            if (!Preferences.Get(Constants.FrameTranslucid, false))
            {
                backgroundFrame.Opacity = 0.9;
            }
            else
            {
                backgroundFrame.Opacity = 0.2;
            }
            Children.Add(backgroundFrame);

            var contentView = new ContentPresenter
            {
                VerticalOptions = new LayoutOptions(isCentered ? LayoutAlignment.Center : LayoutAlignment.Fill, true),
                HorizontalOptions = new LayoutOptions(isCentered ? LayoutAlignment.Center : LayoutAlignment.Fill, true)
            };

            // Row 0 is the star-sized row, so the content takes all space left after any warning
            // row.
            Children.Add(contentView, 0, 0);

            var display = DeviceDisplay.MainDisplayInfo;
            _settings = App.Configuration;

            // A null configuration counts as disabled and falls through to the padding branches at
            // the end.
            if (_settings?.EnableWarningTemplate ?? false)
            {
                var warning = "SMOKING KILLS";
                string image = null;
                // 80 is the fallback warning height when the configured percentage is out of range
                // or the computation throws.
                var height = 80;
                
                var tobaccoWarningPercent = _settings.TobaccoWarningPercent;
                // Only percentages strictly between 1 and 100 are applied. For example, a 2400 px
                // tall display with density 3 gives 800 units, and 10 percent gives a height of
                // 80.
                if (tobaccoWarningPercent > 1 && tobaccoWarningPercent < 100)
                {
                    try
                    {
                        height = (int) ((display.Height / display.Density) * (tobaccoWarningPercent / 100f));
                    }
                    catch
                    {
                        height = 80;
                    }
                }

                if (!string.IsNullOrWhiteSpace(_settings.HealthWarningMessage))
                {
                    warning = _settings.HealthWarningMessage;
                }
                
                // The configured value is a Content id. The first matching row's Url becomes the
                // warning image; with no match, image stays null and the text label is used.
                if (_settings.TobaccoWarningImage.HasValue)
                {
                    var database = DependencyResolver.Current?.Get<IDatabaseService>();
                    var tobaccoId = _settings.TobaccoWarningImage;
                    var contents = System.Threading.Tasks.Task.Run(async () =>
                    {
                        return await database.GetRepository<Content>()
                            .GetAllAsync(10000, 0, o => o.Id == tobaccoId);
                    }).Result;

                    if (contents.Any())
                    {
                        image = contents.First().Url;
                    }
                }

                // The text warning gets a 10-unit black border around it, while an image warning
                // gets none.
                var extraMargin = string.IsNullOrWhiteSpace(image) ? 10 : 0;

                // The row is taller than the warning itself: height plus twice the margin, plus 24
                // more on Android. For example, a text warning at height 80 on Android gives 80 +
                // 20 + 24 = 124.
                RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(
                        height + (extraMargin * 2) + (Device.RuntimePlatform == Device.Android ? 24 : 0)
                    )
                });

                View warningView = null;
                
                if (string.IsNullOrWhiteSpace(image))
                {
                    // Text is larger on tablets (60) than on phones (40). It uses black on white
                    // for contrast against the black outer border.
                    warningView = new Label
                    {
                        Text = warning,
                        TextColor = Color.Black,
                        BackgroundColor = Color.White,
                        FontSize = Device.Idiom == TargetIdiom.Phone ? 40 : 60,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, true),
                        VerticalOptions = new LayoutOptions(LayoutAlignment.Center, true)
                    };
                }
                else
                {
                    // AspectFit scales the warning image to fit inside the row without cropping.
                    warningView = new Infrastructure.CustomControls.CustomCachedImage
                    {
                        Source = image,
                        BackgroundColor = Color.White,
                        Aspect = Aspect.AspectFit,
                        VerticalOptions = new LayoutOptions(LayoutAlignment.Center, true)
                    };
                }

                // The outer black StackLayout supplies the border through its Padding and is fixed
                // at the computed height. The inner white layout holds the warning view. Both are
                // placed in column 0, row 1, below the content.
                Children.Add(
                    new StackLayout
                    {
                        Children =
                        {
                            new StackLayout
                            {
                                Children = { warningView },
                                BackgroundColor = Color.White,
                                HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, false),
                                VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                            } 
                        },
                        BackgroundColor = Color.Black,
                        Padding = new Thickness(extraMargin),
                        VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, false),
                        HeightRequest = height,
                        HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, false)
                    },
                    0, 1
                );
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                // When no warning row exists, the content gets bottom padding instead: 20 on
                // Android and 30 on other platforms.
                contentView.Padding = new Thickness(0, 0, 0, 20);
            }
            else
            {
                contentView.Padding = new Thickness(0, 0, 0, 30);
            }
        }
    }
}
