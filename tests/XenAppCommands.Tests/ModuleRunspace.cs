using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Xunit;

// The farm stand-in is one per process: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XenAppCommands.Tests
{
    /// <summary>
    /// A PowerShell runspace in the test process with the built module imported, as
    /// Import-Module Obrotro.XenApp.Commands.dll does in pwsh. The cmdlets reach the farm
    /// stand-in in process through CommandsService.
    /// </summary>
    public sealed class ModuleRunspace : IDisposable
    {
        private readonly Runspace _runspace;

        public ModuleRunspace()
        {
            var state = InitialSessionState.CreateDefault2();
            state.ImportPSModule(new[] { Path.Combine(AppContext.BaseDirectory, "Obrotro.XenApp.Commands.dll") });
            _runspace = RunspaceFactory.CreateRunspace(state);
            _runspace.Open();
        }

        /// <summary>Runs a script; the errors it wrote (terminating ones included) come back in errors.</summary>
        public Collection<PSObject> Run(string script, out ErrorRecord[] errors)
        {
            using (var ps = PowerShell.Create())
            {
                ps.Runspace = _runspace;
                ps.AddScript(script);
                Collection<PSObject> output;
                try
                {
                    output = ps.Invoke();
                }
                catch (RuntimeException e)
                {
                    errors = ps.Streams.Error.Append(e.ErrorRecord).ToArray();
                    return new Collection<PSObject>();
                }
                errors = ps.Streams.Error.ToArray();
                return output;
            }
        }

        /// <summary>Runs a script that must write no error; its objects as strings.</summary>
        public string[] Strings(string script)
        {
            var output = Run(script, out var errors);
            Assert.Empty(errors);
            return output.Select(o => o.BaseObject.ToString()).ToArray();
        }

        /// <summary>Runs a script that must write exactly one error, and returns it.</summary>
        public ErrorRecord Error(string script)
        {
            Run(script, out var errors);
            return Assert.Single(errors);
        }

        /// <summary>The id of the one error a script writes, without the cmdlet's name.</summary>
        public string ErrorId(string script)
        {
            return Error(script).FullyQualifiedErrorId.Split(',')[0];
        }

        public void Dispose()
        {
            _runspace.Dispose();
        }
    }
}
