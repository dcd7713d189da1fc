/*
 * Log database kinds; None is zero, so it is the enum's default.
 */
namespace Obrotro.Common.Commands
{
    internal enum LogDatabaseType
    {
        None = 0,
        SQLServer = 1,
        Oracle = 2,
        DB2 = 3
    }
}
