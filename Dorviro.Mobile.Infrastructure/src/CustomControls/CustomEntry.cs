using System;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Entry that carries its validation error and raises OnTextChange with the new text.
    /// </summary>
    public class CustomEntry : Entry
    {
        public event Action<string> OnTextChange;

        public string ErrorText { get; set; }

        public bool HasError { get; set; }

        public bool ShowHint { get; set; }

        public bool Mandatory { get; set; }

        public CustomEntry()
        {
            TextChanged += (sender, e) => OnTextChange?.Invoke(e.NewTextValue);
        }
    }
}
