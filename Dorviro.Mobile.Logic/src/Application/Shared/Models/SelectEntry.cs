/*
 * A bindable pair of display text and underlying string value for selection lists.
 */
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.ViewModels;

namespace Dorviro.Mobile.Logic.Application.Shared.Models
{
    public class SelectEntry : BindableViewModel
    {
        public string Text { get; set; }

        public string Value { get; set; }
    }
}
