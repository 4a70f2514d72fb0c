/*
 * A bindable image item with a path, optional caption and optional numeric id. When tapped, it
 * forwards its id to a callback given at construction, so one handler can serve many entries.
 */
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dorviro.Mobile.Logic.Application.Shared.Models
{
    public class ImageEntry : BindableViewModel
    {
        private Func<int?, Task> _onClick;

        /// <summary>
        /// A new command wrapping OnClick is built on every read of this property.
        /// </summary>
        public ICommand ClickedCommand => new AsyncRelayCommand(OnClick, null, this);

        public string Path { get; set; }
        public string Text { get; set; }

        public int? Id { get; set; }

        public ImageEntry(string path, string text = null, int? id = null, Func<int?, Task> onClick = null)
        {
            Path = path;
            Id = id;
            Text = text;

            _onClick = onClick;
        }

        public async Task OnClick()
        {
            // Entries built without a callback treat a tap as a no-op.
            if (_onClick != null)
            {
                await _onClick(Id);
            }
        }
    }
}
