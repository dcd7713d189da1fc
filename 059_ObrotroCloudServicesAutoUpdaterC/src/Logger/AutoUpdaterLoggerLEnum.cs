/*
 * Enumerations for the kind of updater log and whether logs are uploaded or copied.
 */
namespace Obrotro.CloudServices.AutoUpdater.Core.Logger
{
    public enum AutoUpdaterLoggerLogType
    {
        AutoUpdater,
        Installation,
        Unknown
    }

    public enum AutoUpdaterLoggerMode
    {
        Upload,
        Copy
    }
}
