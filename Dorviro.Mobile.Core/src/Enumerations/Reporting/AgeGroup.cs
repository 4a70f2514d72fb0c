namespace Dorviro.Mobile.Core.Enumerations.Reporting
{
    /// <summary>
    /// Values of the age group, which is the selected index of the age segments and is stored as
    /// an int in Survey.AgeGroup.
    /// </summary>
    public static class AgeGroup
    {
        /// <summary>
        /// No age range selected.
        /// </summary>
        public const int Invalid = -1;
    }
}
