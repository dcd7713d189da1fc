/*
 * Starts the standalone connectivity check. It reads command-line switches and an optional
 * /logPath=value, falling back to a log file under the plugin log location taken from registry
 * settings. These values, the dialog host, a file logger and two URLs from registry settings go
 * into one shared data object, which feeds the main window's view model. Unhandled dispatcher
 * exceptions are shown in an error dialog through the same static dialog host, and the application
 * then shuts down with the exception's HResult as exit code.
 */
using Obrotro.CloudServices.SetupTools;
using Obrotro.CloudServices.SetupTools.Common;
using Obrotro.CloudServices.SetupTools.Setup.UI;
using Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox;
using Obrotro.CloudServices.SetupTools.UI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Resources = Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Resources;
using IO = System.IO;
using ConnectivityCheckSharedData = Obrotro.CloudServices.ConnectivityCheck.Shared.UI.ConnectivityCheckSharedData;

namespace Obrotro.CloudServices.ConnectivityCheck.UI
{
    // Inside the namespace, so that it is found before the Obrotro.CloudServices.Registry namespace.
    using Registry = Obrotro.CloudServices.AgentFoundation.Common.Registry;

    public partial class App : Application
    {
        private static IDialogHost DialogHost { get; } = new DialogHost();

        private ConnectivityCheckSharedData SharedData { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Switches are matched case-insensitively against whole arguments, so "/AUTO" counts
            // but "/auto=1" does not.
            var asService = e.Args.Contains("/checkUser", StringComparer.InvariantCultureIgnoreCase);
            var calledByUser = e.Args.Contains("/auto", StringComparer.InvariantCultureIgnoreCase);
            // An empty result, from a missing or malformed argument, falls through to the default
            // log location below.
            var logPath = ExtractArgValue(e.Args, "/logPath");
            if(string.IsNullOrEmpty(logPath))
                logPath = GetConnectivityCheckPluginLocation();
            SharedData = new ConnectivityCheckSharedData()
            {
                IsStandalone = true,
                CalledByUser = !calledByUser,
                AsService = !asService,
                DialogHost = DialogHost,
                Logger = new FileBasedLog(logPath),
                GalnozoServiceUrlFormat = new Registry.Settings().ServiceAddressFormat,
                DownloadUrl = new Registry.Settings().DownloadUrl,
            };

            

            SystemInformation.Debug("ConnectivityCheck");
            SystemInformation.DebugRemote("ConnectivityCheck");
            var mainWindow = new MainWindow
            {
                DataContext = new MainWindowViewModel(SharedData)
            };
            mainWindow.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/Images/EdgeService.ico"));
            mainWindow.Show();

            

            // The handler is attached only after the window is shown, so it covers dispatcher
            // exceptions raised from then on.
            DispatcherUnhandledException += OnDispatcherUnhandledException;
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var ex = e.Exception;

            var dialogModel = new SetupDialogWindowModel
            {
                Caption = Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Resources.ErrorDialog_Caption,
                Text = string.Format(Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Resources.ErrorDialog_Text, ex.Message),
                Icon = MessageDialogIcon.Error,
                Buttons = MessageDialogButton.Ok,
            };

            DialogHost.ShowDialog(dialogModel);
            // The exception is marked handled so it does not propagate after the dialog, and the
            // application then exits with the exception's HResult as its exit code.
            e.Handled = true;
            Shutdown(ex.HResult);
        }

        private static string ExtractArgValue(System.Collections.Generic.IEnumerable<string> args, string argName)
        {
            // The first argument containing the name anywhere is picked, so a substring match is
            // enough and later duplicates are ignored.
            string arg = args.FirstOrDefault(s => s.Contains(argName));
            string argValue = "";
            if (string.IsNullOrEmpty(arg))
                return argValue;
            else
            {
                // Only exactly one '=' yields a value. "/logPath=C:\logs\a.log" gives
                // "C:\logs\a.log", while a value that itself contains '=' splits into three parts
                // and gives "".
                var split = arg.Split('=');
                if (split.Length == 2)
                    argValue = split[1];
            }
            return argValue;
        }

        private static string GetConnectivityCheckPluginLocation()
        {
            var registry = new Registry.Settings();
            // The log path is built as <PluginLogFileLocation>\ConnectivityCheck\<exe name>.log. A
            // process started from ConnectivityCheck.exe writes ConnectivityCheck.log.
            var connectivityCheckLogDirectory = IO.Path.Combine(registry.PluginLogFileLocation, "ConnectivityCheck");
            var fileName = IO.Path.GetFileNameWithoutExtension(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            return IO.Path.Combine(connectivityCheckLogDirectory, $"{fileName}.log");
        }
    }
}
