namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Multimedia
{
    /// <summary>
    /// The platform a game runs on, stored as an int in Game.Kind.
    /// </summary>
    public enum GameKind
    {
        Both,
        Ios,
        Android,
        Web
    }
}
