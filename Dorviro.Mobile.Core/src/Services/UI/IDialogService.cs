using System;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Core.Services.UI
{
    public interface IDialogService
    {
        /// <summary>
        /// onOk runs when the user accepts, onCancel when a cancel button is given and chosen.
        /// </summary>
        Task ShowMessage(string message, string title = null, string okText = null, string cancelText = null, Func<Task> onOk = null, Func<Task> onCancel = null);

        /// <summary>
        /// Shows the message while work runs; the returned action hides it.
        /// </summary>
        Task<Action> ShowLoading(string message, Func<Task> work);
    }
}
