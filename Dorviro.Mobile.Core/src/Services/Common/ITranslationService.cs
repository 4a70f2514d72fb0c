using System.Threading.Tasks;

namespace Dorviro.Mobile.Core.Services.Common
{
    public interface ITranslationService
    {
        string this[string key] { get; }

        /// <summary>
        /// The indexer takes a translation key; Initialize takes a screen key.
        /// </summary>
        Task Initialize(string screenKey);
    }
}
