using System.Threading.Tasks;

namespace Dorviro.Mobile.Core.Services.Platform
{
    public enum Permission
    {
        NetworkState,
        Camera,
        Location,
        Media
    }

    public interface IPermissionService
    {
        /// <summary>
        /// One result for the whole array, not one per permission.
        /// </summary>
        Task<bool> RequestPermissionsAsync(Permission[] permissions);
    }
}
