// Stand-in for Xamarin.Forms.Platform.Android's IVisualElementRenderer: what the platform holds for each element
// that has a registered renderer.
using System;
using Xamarin.Forms;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }
}
