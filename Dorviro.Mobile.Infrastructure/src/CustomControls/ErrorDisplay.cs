/*
 * Two modes for showing an error: Underline or None.
 */
namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    public enum ErrorDisplay
    {
        Underline,
        None
    };
}
