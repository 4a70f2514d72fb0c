using System;

namespace Dorviro.Mobile.Core.Attributes
{
    /// <summary>
    /// Names the screen whose translations a view model reads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ScreenKeyAttribute : Attribute
    {
        public string ScreenKey { get; }

        public ScreenKeyAttribute(string screenKey)
        {
            ScreenKey = screenKey;
        }
    }
}
