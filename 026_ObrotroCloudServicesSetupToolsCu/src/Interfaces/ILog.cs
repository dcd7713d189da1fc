/*
 * Log sink; Write takes a format string plus arguments for its placeholders.
 */
using Obrotro.CloudServices.SetupTools.Common;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface ILog
    {
        void Write(LogEntryType entryType, string format, params object[] args);
    }
}
