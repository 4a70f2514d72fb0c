namespace Dorviro.Mobile.Core.Services.UI
{
    /// <summary>
    /// Values follow declaration order, so inserting a member renumbers those after it.
    /// </summary>
    public enum NavigationMode
    {
        New,
        Clean,
        Modal,
        Reset,
        Swap,
        PopUp,
        Forward,
        Skip,
        ClearHistory,
        GoBackToRootPageInStack
    }
}
