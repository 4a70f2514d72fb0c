using System.Threading.Tasks;

namespace Dorviro.Mobile.Core.Application
{
    public interface IModule
    {
        bool Initialized { get; set; }

        void InitializeModule();

        /// <summary>
        /// Receives the page being shown together with the navigation args for it.
        /// </summary>
        void OnNavigateToModule(Xamarin.Forms.Page page, object args);

        Task CleanupAsync();
    }
}
