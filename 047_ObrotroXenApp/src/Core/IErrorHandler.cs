/*
 * Declares the reporting surface handed to enumeration code: checking service error lists,
 * emitting items with their paths, and the PowerShell message and error streams.
 */
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Core
{
    public interface IErrorHandler
    {
        bool CheckImaError(ErrorItem[] errors);
        void WriteObject(object obj, string path, bool isContainer);
        void WriteVerbose(string text);
        void WriteDebug(string text);
        void WriteError(ErrorRecord errorRecord);
        void WriteWarning(string text);
        void ThrowTerminatingError(ErrorRecord errorRecord);
    }
}
