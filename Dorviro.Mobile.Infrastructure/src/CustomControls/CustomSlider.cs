/*
 * Syncfusion range slider under this library's own type; it adds no members.
 */
using Syncfusion.SfRangeSlider.XForms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    public class CustomSlider : SfRangeSlider
    {
    }
}
