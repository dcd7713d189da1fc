/*
 * Logging contract with five levels (Debug, Error, None, Information and Verbose), each with a
 * format-and-arguments overload and a plain-message overload.
 */
namespace Obrotro.CloudServices.ConnectivityCheck
{
    public interface ILogger
    {
        void Debug(string format, params object[] args);
        void Debug(string message);
        void Error(string format, params object[] args);
        void Error(string message);
        void None(string format, params object[] args);
        void None(string message);
        void Information(string format, params object[] args);
        void Information(string message);
        void Verbose(string format, params object[] args);
        void Verbose(string message);
    }
}
