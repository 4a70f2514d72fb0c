using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dorviro.Mobile.Core.Services.UI
{
    public interface IPageBuilderService
    {
        /// <summary>
        /// pageType is passed separately, so it may be a subtype of TPage.
        /// </summary>
        Task<TPage> BuildAsync<TPage>(Type pageType, object args) where TPage : Page;

        Task InitializeViewModel(Page page, object args = null);

        Task InitializeView(View view, Dictionary<Type, Type> viewModels, object args = null);
    }
}
