/*
 * Saves a Scope behind a progress dialog and reports failures to the user. Save resolves a
 * TaskProcessor, runs Scope.Save as its work and copies any error from the completion handler into
 * a local variable. A captured error is then shown in a message box through the dialog host. A
 * COMException also leads to ExitApp, which shows a fatal-error box and ends the process.
 */
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Gui.Resources;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;
using System.Runtime.InteropServices;
using Obrotro.Windows;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class ScopeSave : IScopeSave
    {
        /// <summary>
        /// Takes the Scope from the container rather than from the caller.
        /// </summary>
        public ScopeSave(IUnityContainer container)
        {
            Container = container;
            Scope = Container.Resolve<Scope>();
        }

        public ScopeSave(IUnityContainer container, Scope scope)
        {
            Container = container;
            Scope = scope;
        }

        public void Save()
        {
            // Shared with the completion handler; stays null when the save succeeds.
            Exception possibleException = null;

            var progressDialog = Container.Resolve<TaskProcessor>();

            progressDialog.Title = Strings.PolicyEditor_UpdateProgressTitle;
            progressDialog.Message = Strings.PolicyEditor_UpdateProgressMessage;
            progressDialog.UseProgressDialog = true;

            progressDialog.DoWork += (s, e) => Scope.Save();

            progressDialog.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    Trace.WriteLine(e.Error);
                    possibleException = e.Error;
                }
            };

            progressDialog.RunWorkerAsync();

            // This check sees an error only if the completion handler has already run by this
            // point.
            if (possibleException != null)
            {
                // Concurrency errors show their own message; any other error embeds its full
                // ToString text, with literal \n sequences turned into real line breaks.
                string errorMsg = possibleException is DBConcurrencyException
                    ? possibleException.Message
                    : Strings.PolicyEditor_UpdateFailureDescription(possibleException.ToString()).Replace("\\n", "\n");

                var dialog = new CtxMessageBox
                {
                    Caption = Strings.Main_MessageBoxCaption,
                    Icon = CtxMessageBoxIcon.Error,
                    Text = errorMsg,
                    Buttons = CtxMessageBoxButton.OK
                };
                Container.Resolve<IDialogHost>().ShowDialog(dialog);

                if (possibleException is COMException)
                {
                    // seems we are out of sync with GPO, force app to be closed
                    ExitApp();
                }
            }
        }

        private void ExitApp()
        {
            var dialog = new CtxMessageBox
            {
                Caption = Strings.Main_MessageBoxCaption,
                Icon = CtxMessageBoxIcon.Error,
                Text = Strings.PolicyEditor_FatalError,
                Buttons = CtxMessageBoxButton.OK
            };
            Container.Resolve<IDialogHost>().ShowDialog(dialog);

            // Kill ends the process at once, skipping normal application shutdown.
            Process.GetCurrentProcess().Kill();
        }

        private IUnityContainer Container { get; set; }
        private Scope Scope { get; set; }
    }
}
