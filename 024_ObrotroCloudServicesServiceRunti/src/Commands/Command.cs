using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ServiceRuntime.Commands
{
    /// <summary>
    /// Represents a command with a return value, which runs the given RunAsyncAction.
    /// </summary>
    /// <typeparam name="T">Return value type.</typeparam>
    public class Command<T> : CommandBase
    {
        /// <summary>
        /// The default run action returns default(T) without doing any work.
        /// </summary>
        public static readonly Func<Task<T>> EmptyRunAction = () => Task.FromResult(default(T));

        //Static for easy recognition.
        public static readonly Func<Task> EmptyUndoAction = () => Task.FromResult(0);

        public Command()
        {
            RunAsyncAction = EmptyRunAction;
            UndoAsyncAction = EmptyUndoAction;
            Result = new CommandResult<T>();
        }

        /// <summary>
        /// The action to run when RunAsync is called.
        /// </summary>
        public Func<Task<T>> RunAsyncAction { get; set; }

        /// <summary>
        /// The action to run when UndoAsync is called.
        /// </summary>
        public Func<Task> UndoAsyncAction { get; set; }

        /// <summary>
        /// The result to return after running.
        /// 
        /// For commands which do not return a value, this will always return null. Please use <see cref="Command"/> instead.
        /// </summary>
        public CommandResult<T> Result { get; set; }


        /// <summary>
        /// Result is read before the run starts, so replacing Result while the command is running
        /// does not redirect the value. The value is only set when the action completes without
        /// throwing.
        /// </summary>
        public override async Task RunAsync()
        {
            var setter     = Result;
            var returnTask = RunAsyncAction();

            var returnValue = await returnTask.ConfigureAwait(false);

            setter.Value = returnValue;
        }

        public override Task UndoAsync()
        {
            return UndoAsyncAction();
        }
    }
    /// <summary>
    ///     Represents a single command, which runs the given delegate.
    /// </summary>
    public class Command : CommandBase
    {
        public Command()
        {
            // Both actions start as a no-op, so a command with nothing assigned runs and undoes
            // without error.
            RunAsyncAction = UndoAsyncAction = EmptyAction;
        }

        /// <summary>
        ///     The action to run when <code>RunAsync</code> is called.
        /// </summary>
        public Func<Task> RunAsyncAction { get; set; }

        /// <summary>
        ///     The action to run when <code>UndoAsync</code> is called.
        /// </summary>
        public Func<Task> UndoAsyncAction { get; set; }

        public override Task RunAsync()
        {
            return RunAsyncAction();
        }

        public override Task UndoAsync()
        {
            return UndoAsyncAction();
        }

        //Static for easy recognition.
        public static readonly Func<Task> EmptyAction = () => Task.FromResult(0);
    }

    /// <summary>
    ///     <para>CommandBase forms the abstraction for a tracable command.</para>
    ///     <para>It can be Run and Undone.</para>
    /// </summary>
    /// <remarks>A <code>Command</code> or <code>ParallelCompositeCommand</code> are good concrete starting points to use.</remarks>
    public abstract class CommandBase
    {
        /// <summary>
        ///     Indicates that this command will run but any exception will not take part in a larger <code>CommandBase</code> structure.
        /// </summary>
        public bool IgnoreResult { get; set; }

        /// <summary>
        ///     Indicates that the command was at least attempted.
        /// </summary>
        public bool Attempted { get; set; }

        /// <summary>
        ///     Indicates that command ran successfully.
        /// </summary>
        public bool Completed { get; set; }

        public abstract Task RunAsync();

        public abstract Task UndoAsync();
    }

    /// <summary>
    /// Encapsulates a bit of data to return from running commands.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class CommandResult<T>
    {
        /// <summary>
        /// Gets or sets the value of the result.
        /// </summary>
        public T Value { get; set; }
    }

    /// <summary>
    ///     Represents a composition of commands; which attempts serial execution, and rolls back previous results in case
    ///     of exceptions.
    /// </summary>
    /// <remarks>The order of undo for commands which ran successfully is the opposite order of their original execution.</remarks>
    public class CompositeCommand : CommandBase
    {
        /// <summary>
        /// Commands run in the order they were added, and undo uses the reverse of that order.
        /// </summary>
        protected readonly List<CommandBase> Commands = new List<CommandBase>();

        /// <summary>
        ///     Indicates that commands which have an attempted execution but an unknown completion status should be
        ///     compensated.
        /// </summary>
        /// <remarks>In doing so, the undo will be attempted for commands which were attempted, but not completed.</remarks>
        public bool UndoFailedCommands { get; set; }


        /// <summary>
        /// Runs the given delegates when the command is Run, returning the result of the command to the CommandResult.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="runAction"></param>
        /// <param name="undoAction"></param>
        /// <param name="ignoreResult"></param>
        public CommandResult<T> Add<T>(Func<Task<T>> runAction, Func<Task> undoAction, bool ignoreResult = false)
        {
            var command = new Command<T>
            {
                RunAsyncAction = runAction,
                UndoAsyncAction = undoAction,
                IgnoreResult = ignoreResult
            };
            Commands.Add(command);
            // The returned holder is only filled once this command completes. It keeps its default
            // value when the run fails or is skipped.
            return command.Result;
        }

        /// <summary>
        ///     Runs the given delegates when the command is Run or Undone.
        /// </summary>
        public void Add(Func<Task> runAction, Func<Task> undoAction, bool ignoreResult = false)
        {
            Commands.Add(new Command
            {
                RunAsyncAction = runAction,
                UndoAsyncAction = undoAction,
                IgnoreResult = ignoreResult
            });
        }

        /// <summary>
        ///     <para>Resets this command and runs each command added when Add is called.</para>
        /// </summary>
        public override async Task RunAsync()
        {
            // Clearing the flags lets the same composite be rerun without undoing commands from an
            // earlier run.
            Reset();

            ExceptionDispatchInfo edi = null;
            try
            {
                Attempted = true;
                await RunAsyncCore().ConfigureAwait(false);
                Completed = true;
            }
            catch (Exception e)
            {
                //Capture the exception with its stack trace, undo the current command, then rethrow the original one.
                edi = ExceptionDispatchInfo.Capture(e);
            }

            if (edi != null)
            {
                // Rollback happens before rethrowing, and undo errors are only traced, so the
                // caller always sees the original exception with its stack trace.
                await UndoAsync().ConfigureAwait(false);
                edi.Throw();
            }
        }


        /// <summary>
        ///     Runs through each command added in Add, running each command's UndoAsync action.
        /// </summary>
        /// <remarks>Each undo is run in the inverse order from the original run order.</remarks>
        public override Task UndoAsync()
        {
            return UndoAsyncCore();
        }

        protected virtual async Task RunAsyncCore()
        {
            foreach (var command in Commands)
            {
                try
                {
                    command.Attempted = true;
                    await command.RunAsync().ConfigureAwait(false);
                    command.Completed = true;
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                    // A command marked IgnoreResult can fail without stopping the chain. It stays
                    // Attempted but not Completed, so it is not undone unless UndoFailedCommands
                    // is set.
                    if (!command.IgnoreResult)
                        throw;
                }
            }
        }

        protected virtual async Task UndoAsyncCore()
        {
            if (UndoFailedCommands)
            {
                // The last attempted command is the one that failed, or is still in flight, since
                // Completed is only set after success.
                var currentCommand = Commands.LastOrDefault(c => c.Attempted);
                if (currentCommand != null && !currentCommand.Completed)
                    await UndoSingle(currentCommand).ConfigureAwait(false);
            }

            //Undo the composite in reverse completion order.
            foreach (var command in Commands.Where(c => c.Completed).Reverse())
                await UndoSingle(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Resets the state of this command.
        /// </summary>
        protected void Reset()
        {
            Attempted = Completed = false;
            foreach (var command in Commands)
                command.Attempted = command.Completed = false;
        }

        /// <summary>
        /// Each undo's exceptions are traced and swallowed so that one failing undo does not stop
        /// the rest of the rollback.
        /// </summary>
        private static async Task UndoSingle(CommandBase command)
        {
            try
            {
                await command.UndoAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
        }
    }

    /// <summary>
    ///     <para>Provides a CompositeCommand where commands are run in parallel.</para>
    /// </summary>
    /// <remarks>The order of undo for commands which ran successfully is the opposite order of their original execution.</remarks>
    public class ParallelCompositeCommand : CompositeCommand
    {
        protected override async Task RunAsyncCore()
        {
            Task returnTask = null;
            try
            {
                // All commands start together, so Attempted is set on every command before any of
                // them finishes.
                returnTask = Task.WhenAll(Commands.Select(RunSingle));

                await returnTask.ConfigureAwait(false);
            }
            catch
            {
                //Check if there's an inner exception - if there's not something is up with RunSingle, and we should just throw.
                if (returnTask == null)
                    throw;
            }

            //Otherwise, if there were failures, we should throw.
            if (returnTask.Exception != null)
                throw returnTask.Exception;
        }


        protected override async Task UndoAsyncCore()
        {
            try
            {
                //Attempt undo all for all which are completed or unknown.
                await Task.WhenAll(Commands
                    .Where(c => c.Attempted && (c.Completed || UndoFailedCommands))
                    .Select(c => c.UndoAsync()))
                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                //This shouldn't happen - but we don't want to throw if it does.
                Trace.TraceError(exception.ToString());
            }
        }

        private static async Task RunSingle(CommandBase command)
        {
            command.Attempted = true;
            try
            {
                await command.RunAsync().ConfigureAwait(false);
                command.Completed = true;
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                if (!command.IgnoreResult)
                    throw;
            }
        }
    }
}
