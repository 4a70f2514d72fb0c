namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Conclusion
{
    /// <summary>
    /// Values of Incentive.Kind, which is stored as an int.
    /// </summary>
    public static class IncentiveKind
    {
        public const int PurchasedProduct = 1;
    }
}
