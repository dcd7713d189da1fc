/*
 * Traces a WiX bootstrapper application's run, writing each line both to a local trace and to the
 * engine's log. On construction it uses reflection to attach a logging handler to every public
 * event of the bootstrapper. It then logs the command's properties, each command-line argument by
 * position, and a fixed list of engine string variables. Every trace line goes through Log, which
 * formats the message and writes it to both outputs. Bootstrapper must be set before any tracing,
 * because Log reads its Engine.
 */
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{
    public sealed class InstallationManagerDiagnostics : IInstallationManagerDiagnostics
    {
        /// <summary>
        /// Variables are logged in this order; a name the engine lacks is still logged, with an
        /// empty value.
        /// </summary>
        private static readonly string[] VariableNames = { "AdminToolsFolder", "AppDataFolder", "CommonAppDataFolder", "CommonFilesFolder", "CommonFiles64Folder", "CommonFiles6432Folder", "CompatibilityMode", "Date", "DesktopFolder", "FavoritesFolder", "FontsFolder", "InstallerName", "InstallerVersion", "LocalAppDataFolder", "LogonUser", "MyPicturesFolder", "NTProductType", "NTSuiteBackOffice", "NTSuiteDataCenter", "NTSuiteEnterprise", "NTSuitePersonal", "NTSuiteSmallBusiness", "NTSuiteSmallBusinessRestricted", "NTSuiteWebServer", "PersonalFolder", "Privileged", "ProgramFilesFolder", "ProgramFiles64Folder", "ProgramFiles6432Folder", "ProgramMenuFolder", "RebootPending", "SendToFolder", "ServicePackLevel", "StartMenuFolder", "StartupFolder", "SystemFolder", "SystemLanguageID", "TempFolder", "TemplateFolder", "TerminalServer", "UserLanguageID", "VersionMsi", "VersionNT", "VersionNT64", "WindowsFolder", "WindowsVolume", "WixBundleAction", "WixBundleDirectoryLayout", "WixBundleElevated", "WixBundleForcedRestartPackage", "WixBundleInstalled", "WixBundleLastUsedSource", "WixBundleName", "WixBundleOriginalSource", "WixBundleProviderKey", "WixBundleTag", "WixBundleVersion" };

        internal InstallationManagerDiagnostics(BootstrapperApplication bootstrapper)
        {
            // Assigned first because the trace calls below all reach Log, which dereferences
            // Bootstrapper.Engine.
            this.Bootstrapper = bootstrapper;
            this.TraceEvents(bootstrapper, "Bootstrapper");
            this.TraceCommand(bootstrapper);
            this.TraceVariables(bootstrapper);
        }

        public void Log(LogLevel level, string format, params object[] args)
        {
            // With no arguments the format is used verbatim, so braces in a plain message are
            // never parsed as placeholders; with ("{0}.{1}{2}", "Bootstrapper", "X", "") the
            // result is "Bootstrapper.X".
            string message = args == null || args.Length == 0 ? format : string.Format(format, args);
            // Only the local trace gets the level as a text prefix, e.g. "Verbose:
            // Command.Action=..."; the engine receives the level as a separate argument.
            LocalTrace.WriteLine(string.Format("{0}: {1}", level, message));
            this.Bootstrapper.Engine.Log(level, message);
        }

        private BootstrapperApplication Bootstrapper { get; set; }

        private void TraceEvents(object source, string sourceName)
        {
            // One MethodInfo serves every event; CreateDelegate below binds it to a different
            // proxy instance each time.
            System.Reflection.MethodInfo method = typeof(EventTraceProxy).GetMethod("Invoke");
            foreach (System.Reflection.EventInfo @event in source.GetType().GetEvents())
            {
                // Each event gets its own proxy because the handler's (sender, args) signature
                // cannot carry which source and event fired.
                EventTraceProxy proxy = new EventTraceProxy(sourceName, @event.Name, new System.Action<object, string, string, System.EventArgs>(this.TraceEvent));
                // By delegate contravariance this succeeds only for handler types that return void
                // and take an object and an EventArgs-derived argument; otherwise CreateDelegate
                // throws.
                System.Delegate eventHandler = System.Delegate.CreateDelegate(@event.EventHandlerType, proxy, method);
                @event.AddEventHandler(source, eventHandler);
            }
        }

        private void TraceEvent(object source, string sourceName, string eventName, System.EventArgs eventArgs)
        {
            string argumentsString = TraceEventArgs(eventArgs);
            // The " - " separator is added only when the arguments yield text, so an args type
            // with no public properties logs just "Bootstrapper.X".
            string argumentsSeparator = string.IsNullOrEmpty(argumentsString) ? string.Empty : " - " + argumentsString;
            this.Log(LogLevel.Verbose, "{0}.{1}{2}", sourceName, eventName, argumentsSeparator);
        }

        private static string TraceEventArgs(System.EventArgs eventArgs)
        {
            // Reads every public property of the runtime argument type and formats each as
            // "Name=value", with null shown as "null"; joined, this gives e.g. "A=1, B=null".
            System.Collections.Generic.IEnumerable<string> properties = eventArgs.GetType().GetProperties().Select(p => new
            {
                Type = p.PropertyType,
                Name = p.Name,
                Value = p.GetValue(eventArgs, null)
            }).Select(p => p.Name + "=" + (p.Value == null ? "null" : p.Value.ToString()));
            return string.Join(", ", properties);
        }

        private void TraceCommand(BootstrapperApplication bootstrapper)
        {
            this.Log(LogLevel.Verbose, "Command.Action={0}", bootstrapper.Command.Action);
            this.Log(LogLevel.Verbose, "Command.Display={0}", bootstrapper.Command.Display);
            this.Log(LogLevel.Verbose, "Command.LayoutDirectory={0}", bootstrapper.Command.LayoutDirectory);
            this.Log(LogLevel.Verbose, "Command.Passthrough={0}", bootstrapper.Command.Passthrough);
            this.Log(LogLevel.Verbose, "Command.Relation={0}", bootstrapper.Command.Relation);
            this.Log(LogLevel.Verbose, "Command.Restart={0}", bootstrapper.Command.Restart);
            this.Log(LogLevel.Verbose, "Command.Resume={0}", bootstrapper.Command.Resume);

            // Pairs each argument with its zero-based position, so repeated or empty arguments
            // stay distinguishable in the log.
            var commandLineArgs = bootstrapper.Command.GetCommandLineArgs().Select((x, i) => new
            {
                Index = i,
                Value = x
            });

            foreach (var commandLineArg in commandLineArgs)
            {
                this.Log(LogLevel.Verbose, "Command.CommandLineArgs[{0}]={1}", commandLineArg.Index, commandLineArg.Value);
            }
        }

        private void TraceVariables(BootstrapperApplication bootstrapper)
        {
            foreach (string name in VariableNames)
            {
                try
                {
                    // The Contains check avoids indexing a variable the engine does not define;
                    // such a variable logs as "Variable.Name=" with nothing after.
                    if (bootstrapper.Engine.StringVariables.Contains(name))
                    {
                        this.Log(LogLevel.Verbose, "Variable.{0}={1}", name, bootstrapper.Engine.StringVariables[name]);
                    }
                    else
                    {
                        this.Log(LogLevel.Verbose, "Variable.{0}=", name);
                    }
                }
                catch(System.Exception ex)
                {
                    // A failure reading one variable is logged with its message, and the loop
                    // continues with the next name.
                    this.Log(LogLevel.Verbose, "Variable.{0}=Exception: {1}", name, ex.Message);
                }
            }
        }

        /// <summary>
        /// Carries per-event context so that one callback, TraceEvent, can serve events whose
        /// delegate types differ.
        /// </summary>
        private sealed class EventTraceProxy
        {
            public EventTraceProxy(string sourceName, string eventName, System.Action<object, string, string, System.EventArgs> eventCallback)
            {
                this.SourceName = sourceName;
                this.EventName = eventName;
                this.EventCallback = eventCallback;
            }

            /// <summary>
            /// Has the standard (sender, args) shape that CreateDelegate binds to the event's
            /// handler type; it forwards the call together with the stored source and event names.
            /// </summary>
            public void Invoke(object sender, System.EventArgs eventArgs)
            {
                this.EventCallback(sender, this.SourceName, this.EventName, eventArgs);
            }

            private string SourceName { get; set; }

            private string EventName { get; set; }

            private System.Action<object, string, string, System.EventArgs> EventCallback { get; set; }
        }
    }
}
