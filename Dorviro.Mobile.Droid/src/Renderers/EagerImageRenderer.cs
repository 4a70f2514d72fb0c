/*
 * Renders an EagerImage as a native ImageView, maps its Aspect to a scale type, and loads its
 * bitmap synchronously when the element or its Source changes. Each load first clears the view and
 * recycles the previous bitmap. It then picks a Xamarin.Forms image source handler by source type
 * and blocks until that handler returns the new bitmap. The bitmap that is held is released again
 * when the renderer is disposed.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using Dorviro.Mobile.Droid.Renderers;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(EagerImage), typeof(EagerImageRenderer))]
namespace Dorviro.Mobile.Droid.Renderers
{
	public class EagerImageRenderer : ViewRenderer<EagerImage, ImageView>
	{
		// Private Variables
		private bool _isDisposed;
		/// <summary>
		/// Bitmap currently shown; this renderer recycles it before each new load and on dispose.
		/// </summary>
		private Bitmap _bitmap;

		/// <summary>
		/// Scale types are cached in fields shared by all instances and filled on first use in
		/// ToScaleType.
		/// </summary>
		private static ImageView.ScaleType s_fill;
		private static ImageView.ScaleType s_aspectFill;
		private static ImageView.ScaleType s_aspectFit;

		#region Methods

		protected override void OnElementChanged(ElementChangedEventArgs<EagerImage> e)
		{
			base.OnElementChanged(e);

			// The ImageView is created only once, and later element changes reuse it.
			if (Control == null)
			{
				SetNativeControl(new ImageView(Context));
			}

			if (e.NewElement != null && Control != null)
			{
				Control.SetScaleType(ToScaleType(e.NewElement.Aspect));
			}

			if (e.NewElement != null && Control != null && e.NewElement.Source != null)
			{
				LoadImage(e.NewElement);
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (e.PropertyName == Image.SourceProperty.PropertyName)
			{
				if (Element != null && Element.Source != null)
					LoadImage(Element);
			}
			else
			if (e.PropertyName == Image.AspectProperty.PropertyName)
			{
				Control.SetScaleType(ToScaleType(Element.Aspect));
			}
		}

		private void LoadImage(EagerImage element)
		{
			// Clears the view before the old bitmap is recycled, so the view is not left drawing a
			// recycled bitmap.
			Control.SetImageResource(global::Android.Resource.Color.Transparent);
			ReleaseBitmap();

			var source = element.Source;
			var handler = GetHandler(source);

			// Runs the handler on a thread-pool thread and waits for its result, so the image is
			// set before this method returns; it reads Element.Source, not the argument.
			_bitmap = Task.Run(async () =>
			{
				return await handler.LoadImageAsync(Element.Source, Context);
			}).Result;

			Control.SetImageBitmap(_bitmap);
		}

		private void ReleaseBitmap()
		{
			try
			{
				if (_bitmap != null)
				{
					_bitmap.Recycle();
					_bitmap.Dispose();
					_bitmap = null;
				}
			}
			catch { }
		}

		protected override void Dispose(bool disposing)
		{
			// Stops the bitmap from being released twice when Dispose runs more than once.
			if (_isDisposed)
				return;

			ReleaseBitmap();
			_isDisposed = true;

			base.Dispose(disposing);
		}

		public static ImageView.ScaleType ToScaleType(Aspect aspect)
		{
			switch (aspect)
			{
				case Aspect.Fill:
					return s_fill ?? (s_fill = ImageView.ScaleType.FitXy);
				case Aspect.AspectFill:
					return s_aspectFill ?? (s_aspectFill = ImageView.ScaleType.CenterCrop);
				// Any other Aspect value falls through to FitCenter, the same as AspectFit.
				default:
				case Aspect.AspectFit:
					return s_aspectFit ?? (s_aspectFit = ImageView.ScaleType.FitCenter);
			}
		}

		private static IImageSourceHandler GetHandler(ImageSource source)
		{
			// Source types other than the three checked below yield null.
			IImageSourceHandler returnValue = null;

			if (source is UriImageSource)
			{
				returnValue = new ImageLoaderSourceHandler();
			}
			else if (source is FileImageSource)
			{
				returnValue = new FileImageSourceHandler();
			}
			else if (source is StreamImageSource)
			{
				returnValue = new StreamImagesourceHandler();
			}

			return returnValue;
		}

		#endregion
	}
}
