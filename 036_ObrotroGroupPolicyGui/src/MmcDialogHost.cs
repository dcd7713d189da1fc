using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Obrotro.Console.CommonControls.DialogHost;
using Microsoft.ManagementConsole;

namespace Obrotro.GroupPolicy.Gui
{
	public sealed class MmcDialogHost : IDialogHost
	{
		public MmcDialogHost(Microsoft.ManagementConsole.Advanced.Console console)
		{
			Console = console;
		}

		public Microsoft.ManagementConsole.Advanced.Console Console { get; private set; }

		/// <summary>
		/// Show a WPF dialog with the owner being the current MMC window.
		/// </summary>
		public bool ShowDialog(Window dialog)
		{
			// Create a Form wrapper and register MMC as the parent, we need a
			// Form element to use as the top level shell for a WPF dialog.
			using (Form form = new Form
			{
				FormBorderStyle = FormBorderStyle.None,
				Location = System.Drawing.Point.Empty,
				ShowIcon = false,
				Size = System.Drawing.Size.Empty,
				ShowInTaskbar = false,
				StartPosition = FormStartPosition.CenterParent,
				Visible = false
			})
			{
				// Stays false when the dialog returns null or the handler never runs.
				bool? dialogResult = false;

				// Attach a Load event handler that will fire after the form is open, this
				// allows us to modify the dialog a bit prior to showing it.
				EventHandler handler = (s, e) =>
				{
					WindowInteropHelper helper = new WindowInteropHelper(dialog);
					// Making the hidden form the Win32 owner keeps the WPF dialog modal above the
					// console and centred on it.
					helper.Owner = form.Handle;
					dialog.ShowInTaskbar = false;
					dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // This runs inside Load, so the WPF dialog is modal while the console's modal
                    // loop for the form is still open.
                    dialogResult = dialog.ShowDialog();
				    // Closing the form ends Console.ShowDialog as soon as the WPF dialog returns.
				    form.Close();
				};
				form.Load += handler;

				Console.ShowDialog(form);

				// The handler is removed before the using block disposes the form.
				form.Load -= handler;
				return dialogResult ?? false;
			}
		}

        public bool ShowDialog(Form dialog)
        {
            DialogResult result = Console.ShowDialog(dialog);
            // Only OK and Yes count as accepted; every other result gives false.
            return (result == DialogResult.OK || result == DialogResult.Yes);
        }

        public bool ShowDialog(CommonDialog dialog)
        {
            DialogResult result = Console.ShowDialog(dialog);
            return (result == DialogResult.OK || result == DialogResult.Yes);
        }

		public bool ShowDialog(IDialogHostComponent component)
		{
			// Create a Form wrapper and register MMC as the parent, we need a
			// Form element to use as the top level shell for a WPF dialog.
			using (Form form = new Form
			{
				FormBorderStyle = FormBorderStyle.None,
				Location = System.Drawing.Point.Empty,
				ShowIcon = false,
				Size = System.Drawing.Size.Empty,
				ShowInTaskbar = false,
				StartPosition = FormStartPosition.CenterParent,
				Visible = false
			})
			{
				bool dialogResult = false;

				// Attach a Load event handler that will fire after the form is open, this
				// allows us to modify the dialog a bit prior to showing it.
				EventHandler handler = (s, e) =>
				{
				    // The component receives the hidden form's handle to use as its owner window.
				    dialogResult = component.Show(form.Handle);
                    form.Close();
				};
				form.Load += handler;

				Console.ShowDialog(form);

				form.Load -= handler;
				return dialogResult;
			}
		}
	}
}
