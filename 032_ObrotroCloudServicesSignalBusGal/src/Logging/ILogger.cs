/*
 * Logging sink with info, warning and error levels, each taking a format message and params
 * arguments.
 */
namespace Obrotro.CloudServices.SignalBus.Galnozo.Logging
{
    public interface ILogger
    {
        void WriteInfo(string message, params object[] args);
        void WriteWarning(string message, params object[] args);
        void WriteError(string message, params object[] args);
    }
}
