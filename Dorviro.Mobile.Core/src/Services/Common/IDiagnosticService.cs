using System;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Core.Services.Common
{
    public interface IDiagnosticService
    {
        void WriteException(Exception ex);

        void WriteLog(string message);

        /// <summary>
        /// Unlike WriteException, returns a Task for the caller to await.
        /// </summary>
        Task HandleException(Exception ex);
    }
}
