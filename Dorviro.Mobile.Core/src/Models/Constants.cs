namespace Dorviro.Mobile.Core.Models
{
    /// <summary>
    /// Navigation arguments, preference keys and application resource keys.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Each value equals its name. Changing a value changes the key that is stored or looked
        /// up, so keys saved under the old value are no longer found.
        /// </summary>
        public const string ReloadAll = "ReloadAll";

        public const string FrameTranslucid = "FrameTranslucid";
        public const string BackgroundImage = "BackgroundImage";
        public const string AppBackgroundImage = "AppBackgroundImage";
        public const string ActivityBackgroundImage = "ActivityBackgroundImage";

        public const string TextColor = "TextColor";
        public const string PrimaryColor = "PrimaryColor";
        public const string BackgroundColor = "BackgroundColor";
        public const string InversePrimaryColor = "InversePrimaryColor";
        public const string GradientStartColor = "GradientStartColor";
        public const string GradientEndColor = "GradientEndColor";
    }
}
