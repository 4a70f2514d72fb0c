using System.Threading.Tasks;

namespace Dorviro.Mobile.Core.Services.Platform
{
    public interface IPackageManager
    {
        /// <summary>
        /// uri identifies the app; OpenApp takes the same form.
        /// </summary>
        Task<bool> CheckAppInstalled(string uri);

        Task OpenApp(string uri);
    }
}
