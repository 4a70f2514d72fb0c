/*
 * Keeps an Entry's text matching the Mask regular expression by dropping the last character
 * whenever a change breaks the match.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Behaviors
{
    public class MaskedBehavior : Behavior<Entry>
    {
        /// <summary>
        /// The empty pattern matches every string, so until Mask is set nothing is rejected.
        /// </summary>
        Regex maskRegex = new Regex("");

        string _mask = "";

        public string Mask
        {
            get
            {
                return _mask;
            }
            set
            {
                // Null is ignored and the previous mask is kept.
                if (value == null)
                    return;

                _mask = value;
                // The Regex constructor throws on an invalid pattern; without ^ and $ anchors a
                // match anywhere in the text passes.
                maskRegex = new Regex(_mask);
            }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Entry entry = sender as Entry;

            string text = entry.Text;

            if (string.IsNullOrWhiteSpace(text))
                return;

            if (!maskRegex.IsMatch(text))
            {
                // With mask ^\d*$, "12a" becomes "12"; setting Text raises TextChanged again, so
                // the check repeats on the shorter text.
                entry.Text = text.Remove(text.Length - 1);
                return;
            }

        }

    }
}
