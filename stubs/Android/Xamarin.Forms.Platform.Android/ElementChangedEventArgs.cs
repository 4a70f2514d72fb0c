// Stand-in for Xamarin.Forms.Platform.Android's ElementChangedEventArgs<TElement>: the element a renderer leaves
// and the one it takes.
using System;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs
        where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; }

        public TElement OldElement { get; }
    }
}
