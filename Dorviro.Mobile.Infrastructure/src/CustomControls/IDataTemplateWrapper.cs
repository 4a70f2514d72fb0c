/*
 * Contract for a DataTemplate paired with a Type and a flag that marks it as the default.
 */
using System;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    public interface IDataTemplateWrapper
    {
        bool IsDefault { get; set; }

        DataTemplate WrappedTemplate { get; set; }
        Type Type { get; }
    }
}
