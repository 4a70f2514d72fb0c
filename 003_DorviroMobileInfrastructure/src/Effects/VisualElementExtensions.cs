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
        /// IsVisible turns true only after the fade, so a hidden element runs the animation unseen
        /// and then appears at full opacity.
        /// </summary>
        public static async Task FadeIn(this VisualElement element, uint duration = 400, Easing easing = null)
        {
            await element.FadeTo(1, duration, easing);
            element.IsVisible = true;
        }
    }
}
