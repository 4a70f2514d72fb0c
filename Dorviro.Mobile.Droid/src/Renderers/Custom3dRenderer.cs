/*
 * Hosts a 3D scene for a Custom3dControl on Android. When a new element arrives, any active Urho
 * application is exited first. A white placeholder surface then becomes the native control, and a
 * Product3dModel application is started on it without blocking the renderer.
 */
using System;
using Android.Graphics;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Details;
using Urho;
using Urho.Droid;
using Urho.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Urho.Application;
using Dorviro.Mobile.Droid.Renderers;

[assembly: ExportRenderer(typeof(Custom3dControl), typeof(Custom3dRenderer))]
namespace Dorviro.Mobile.Droid.Renderers
{
    public class Custom3dRenderer : ViewRenderer<Custom3dControl, UrhoSurfacePlaceholder>
    {
        /// <summary>
        /// Stays null until Show completes in Initialize3d, which assigns the started application.
        /// </summary>
        private Product3dModel urhoApp;

        protected override void OnElementChanged(ElementChangedEventArgs<Custom3dControl> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Application.HasCurrent && Application.Current.IsActive)
                {
                    Application.Current.Exit();
                }

                UrhoSurfacePlaceholder surface = new UrhoSurfacePlaceholder(Context);
                surface.SetBackgroundColor(Android.Graphics.Color.White);
                SetNativeControl(surface);

                // Must run after SetNativeControl, because Initialize3d shows the application on
                // Control.
                Initialize3d();
            }
        }

        private async void Initialize3d()
        {
            urhoApp =
                await Control.Show<Product3dModel>(
                    new ApplicationOptions(null));
        }
    }
}
