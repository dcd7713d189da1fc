/*
 * Log event kinds; None is zero, so it is the default.
 */
namespace Obrotro.Common.Commands
{
    internal enum LogEventType
    {
        None = 0,
        Created = 1,
        Cleared = 2
    }
}
