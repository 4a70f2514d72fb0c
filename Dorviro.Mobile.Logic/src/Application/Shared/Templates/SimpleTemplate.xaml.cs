/*
 * Builds a plain page background: a single stretching grid cell holding a gradient view with a
 * ContentPresenter drawn over it. Unlike the health-warning template, it adds no image, opacity
 * rule or extra row.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Graphics;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Logic.Application.Helpers;

namespace Dorviro.Mobile.Logic.Application.Shared.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class SimpleTemplate : Grid
    {
        private readonly bool isCentered;
        public SimpleTemplate()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            ColumnSpacing = 0;
            RowSpacing = 0;

            // A single star-sized row and column make both children share the full cell.
            ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Star});

            // The gradient is added first so it renders behind the content presenter added after
            // it.
            var backgroundFrame = new SfGradientView();
            Children.Add(backgroundFrame);

            var contentView = new ContentPresenter
            {
                VerticalOptions = new LayoutOptions(isCentered ? LayoutAlignment.Center : LayoutAlignment.Fill, true),
                HorizontalOptions = new LayoutOptions(isCentered ? LayoutAlignment.Center : LayoutAlignment.Fill, true)
            };

            Children.Add(contentView, 0, 0);
        }
    }
}
