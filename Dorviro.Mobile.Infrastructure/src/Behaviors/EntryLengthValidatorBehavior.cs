/*
 * Limits an Editor's text to MaxLength characters: on each change past the limit it shows a
 * warning dialog on the main thread and cuts the text back.
 */
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Core.Services.UI;

using Xamarin.Forms; 

namespace Dorviro.Mobile.Infrastructure.Behaviors
{
    public class EntryLengthValidatorBehavior : Behavior<Editor>
    {
        private Editor _editor;

        public string PropertyName { get; set; }
        public int MaxLength { get; set; }

        /// <summary>
        /// Resolved from the global resolver when the behavior is created.
        /// </summary>
        public IDialogService _dialogService = DependencyResolver.Current.Get<IDialogService>();

        protected override void OnAttachedTo(Editor editor)
        {
            editor.TextChanged += EntryTextChanged;

            base.OnAttachedTo(editor);

            _editor = editor;
        }

        protected override void OnDetachingFrom(Editor editor)
        {
            editor.TextChanged -= EntryTextChanged;

            base.OnDetachingFrom(editor);

            editor = null;
        }

        private void EntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Editor)sender;
             
            // Null text gives a null length and the comparison is false, so nothing happens.
            if (entry.Text?.Length > MaxLength)
            {
                Device.BeginInvokeOnMainThread(() =>
                        _dialogService.ShowMessage("Text description in comments field is too long.", "WARNING", "OK"));

                // With MaxLength 5, "abcdef" becomes "abcde"; this raises TextChanged again, but
                // the length is no longer over the limit, so no second dialog appears.
                entry.Text = entry.Text.Substring(0, MaxLength); 
            } 
        }
    }
}
