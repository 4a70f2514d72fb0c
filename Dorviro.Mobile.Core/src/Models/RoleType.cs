namespace Dorviro.Mobile.Core.Models
{
    public enum RoleType
    {
        /// <summary>
        /// Values are explicit, so reordering members does not change them.
        /// </summary>
        PhoneUser = 0,
        TabletUser = 1
    }
}
