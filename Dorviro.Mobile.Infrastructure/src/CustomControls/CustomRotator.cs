/*
 * Syncfusion rotator under this library's own type; it adds no members.
 */
using Syncfusion.SfRotator.XForms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    public class CustomRotator : SfRotator
    {
    }
}
