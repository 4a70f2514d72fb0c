/*
 * Shows or hides extra product entries from two segmented-control selections, where index 0 means
 * show; height changes animate before visibility settles.
 */
using System;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.Buttons.SelectionChangedEventArgs;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    public partial class SolvatiaProductFieldView : ContentView
    {
        public SolvatiaProductFieldView()
        {
            InitializeComponent();
        }

        private void PurchasedSegmentedControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MoreProducts.IsVisible = e.Index == 0;
        }

        private void AddMoreProducts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Expanding grows the height from 0 to 450 over 450 ms and only then shows the extra
            // products.
            if (e.Index == 0)
            {
                new Animation((d) =>
            {
                container.Height = d;
            }, 0, 450)
                .Commit(this, "the animation", finished: (a, b) =>
                {
                    SetVisibility(e.Index);
                }, length: 450, easing: Easing.SinIn);
                return;
            }

            // Collapsing hides the products first, then shrinks from 250 to 0 over 250 ms.
            Product2.IsVisible = Product3.IsVisible = e.Index == 0;
            new Animation((d) =>
            {
                container.Height = d;
            }, 250, 0)
            .Commit(this, "the animation", finished: (a, b) =>
            {
                SetVisibility(e.Index);
            }, length: 250, easing: Easing.SinIn);
        }

        void SetVisibility(int index)
        {
            Product2.IsVisible = Product3.IsVisible = index == 0;
            // Resetting to one star drops the fixed animated height once the animation ends.
            container.Height = new GridLength(1, GridUnitType.Star);
        }
    }
}
