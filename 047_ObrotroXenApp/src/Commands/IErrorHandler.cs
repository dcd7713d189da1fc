/*
 * Abstracts PowerShell-style output: objects with a path and container flag, verbose, debug,
 * warning and error records, terminating errors, plus a boolean check over ErrorItem arrays.
 */
using Obrotro.XenApp.Service;
using System.Management.Automation;

namespace Obrotro.XenApp.Commands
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
