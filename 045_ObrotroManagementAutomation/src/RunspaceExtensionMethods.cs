using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Obrotro.Management.Automation
{
    [CLSCompliant(false)]
    public static class RunspaceExtensionMethods
    {
        public static IEnumerable<T> ExecuteCommand<T>(this Runspace runspace, ICommandGenerator<T> command, params object[] input)
        {
            PSDataCollection<ErrorRecord> errors;
            return ExecuteCommand<T>(runspace, command, input, out errors);
        }

#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#", Justification = "Otherwise it is very difficult to return errors")]
#endif
        public static IEnumerable<T> ExecuteCommand<T>(this Runspace runspace, ICommandGenerator<T> command, out PSDataCollection<ErrorRecord> errors)
        {
            return ExecuteCommand<T>(runspace, command, null, out errors);
        }

#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#", Justification = "Otherwise it is very difficult to return errors")]
#endif
        public static IEnumerable<T> ExecuteCommand<T>(this Runspace runspace, ICommandGenerator<T> command, object[] input, out PSDataCollection<ErrorRecord> errors)
        {
            if (runspace == null) throw new ArgumentNullException("runspace");
            if (command == null) throw new ArgumentNullException("command");

            using (PowerShell powerShell = PowerShell.Create())
            {
                powerShell.Runspace = runspace;
                powerShell.Commands.AddCommand(command.Command);

                Collection<PSObject> results = powerShell.Invoke(input ?? new object[0]);

                // A copy: disposing the PowerShell clears its own error collection.
                errors = new PSDataCollection<ErrorRecord>(powerShell.Streams.Error);

                return command.ParseResult(results);
            }
        }

        public static IEnumerable<T> ExecutePipeline<T>(this Runspace runspace, Command command1, ICommandGenerator<T> lastCommand, params object[] input)
        {
            return ExecutePipeline<T>(runspace, new[] { command1 }, lastCommand, input);
        }

        public static IEnumerable<T> ExecutePipeline<T>(this Runspace runspace, Command command1, Command command2, ICommandGenerator<T> lastCommand, params object[] input)
        {
            return ExecutePipeline<T>(runspace, new[] { command1, command2 }, lastCommand, input);
        }

        public static IEnumerable<T> ExecutePipeline<T>(this Runspace runspace, Command command1, Command command2, Command command3, ICommandGenerator<T> lastCommand, params object[] input)
        {
            return ExecutePipeline<T>(runspace, new[] { command1, command2, command3 }, lastCommand, input);
        }

        public static IEnumerable<T> ExecutePipeline<T>(this Runspace runspace, Command command1, Command command2, Command command3, Command command4, ICommandGenerator<T> lastCommand, params object[] input)
        {
            return ExecutePipeline<T>(runspace, new[] { command1, command2, command3, command4 }, lastCommand, input);
        }

        public static IEnumerable<T> ExecutePipeline<T>(this Runspace runspace, Command[] commands, ICommandGenerator<T> lastCommand, params object[] input)
        {
            if (runspace == null) throw new ArgumentNullException("runspace");
            if (commands == null) throw new ArgumentNullException("commands");
            if (lastCommand == null) throw new ArgumentNullException("lastCommand");

            using (PowerShell powerShell = PowerShell.Create())
            {
                powerShell.Runspace = runspace;
                foreach (Command command in commands)
                    powerShell.Commands.AddCommand(command);
                powerShell.Commands.AddCommand(lastCommand.Command);

                Collection<PSObject> results = powerShell.Invoke(input);

                return lastCommand.ParseResult(results);
            }
        }

        public static IEnumerable<PSObject> ExecutePipelineNoParse(this Runspace runspace, params Command[] commands)
        {
            return ExecutePipelineNoParse(runspace, commands, new object[] { });
        }

        public static IEnumerable<PSObject> ExecutePipelineNoParse(this Runspace runspace, Command[] commands, params object[] input)
        {
            if (runspace == null) throw new ArgumentNullException("runspace");
            if (commands == null) throw new ArgumentNullException("commands");

            using (PowerShell powerShell = PowerShell.Create())
            {
                powerShell.Runspace = runspace;
                foreach (Command command in commands)
                    powerShell.Commands.AddCommand(command);

                return powerShell.Invoke(input);
            }
        }

#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "The point of this method is to do casting of generic types")]
#endif
        public static IEnumerable<T> ExecutePipeline<T>(this Runspace runspace, params Command[] commands)
        {
            return ExecutePipeline<T>(runspace, commands, new object[] { });
        }

#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "The point of this method is to do casting of generic types")]
#endif
        public static IEnumerable<T> ExecutePipeline<T>(this Runspace runspace, Command[] commands, params object[] input)
        {
            foreach (PSObject item in ExecutePipelineNoParse(runspace, commands, input))
            {
                T converted = PSObjectHelper.ConvertTo<T>(item);
                if (converted != null)
                    yield return converted;
            }
        }

#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#", Justification = "Otherwise it is very difficult to return errors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "The point of this method is to do casting of generic types")]
#endif
        public static IEnumerable<T> ExecutePipeline<T>(this Runspace runspace, Command[] commands, out PSDataCollection<ErrorRecord> errors)
        {
            return ExecutePipeline<T>(runspace, commands, null, out errors);
        }

#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#", Justification = "Otherwise it is very difficult to return errors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "The point of this method is to do casting of generic types")]
#endif
        public static IEnumerable<T> ExecutePipeline<T>(this Runspace runspace, Command[] commands, object[] input, out PSDataCollection<ErrorRecord> errors)
        {
            if (runspace == null) throw new ArgumentNullException("runspace");
            if (commands == null) throw new ArgumentNullException("commands");

            using (PowerShell powerShell = PowerShell.Create())
            {
                powerShell.Runspace = runspace;
                foreach (Command command in commands)
                    powerShell.Commands.AddCommand(command);

                Collection<PSObject> results = powerShell.Invoke(input ?? new object[0]);

                // A copy: disposing the PowerShell clears its own error collection.
                errors = new PSDataCollection<ErrorRecord>(powerShell.Streams.Error);

                return results.Select(item => PSObjectHelper.ConvertTo<T>(item));
            }
        }
    }
}
