using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services.Common;

namespace Dorviro.Mobile.Infrastructure.Services.Common
{
    /// <summary>
    /// Writes errors and messages to the debug log.
    /// </summary>
    public class DiagnosticService : IDiagnosticService
    {
        public void WriteException(Exception ex)
        {
            Debug.WriteLine(ex);
        }

        public void WriteLog(string message)
        {
            Debug.WriteLine(message);
        }

        /// <summary>
        /// Handling is logging: the user is not told.
        /// </summary>
        public Task HandleException(Exception ex)
        {
            WriteException(ex);

            return Task.CompletedTask;
        }
    }
}
