using Xamarin.Forms;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Infrastructure.Effects
{
    public static class VisualElementExtensions
    {
        /// <summary>
        /// The element stays visible while it fades and is hidden only once opacity reaches 0.
        /// </summary>
        public static async Task FadeOut(this VisualElement element, uint duration = 400, Easing easing = null)
        {
            await element.FadeTo(0, duration, easing);
            element.IsVisible = false;
        }

        /// <summary>
        /// IsVisible turns true before the fade, so a hidden element is seen fading in.
        /// </summary>
        public static async Task FadeIn(this VisualElement element, uint duration = 400, Easing easing = null)
        {
            element.IsVisible = true;
            await element.FadeTo(1, duration, easing);
        }
    }
}
