/*
 * Contract for an object that supplies one PowerShell Command and converts its raw PSObject
 * results into typed values.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Obrotro.Management.Automation
{
    [CLSCompliant(false)]
    public interface ICommandGenerator<T>
    {
        IEnumerable<T> ParseResult(IEnumerable<PSObject> results);
        Command Command { get; }
    }
}
