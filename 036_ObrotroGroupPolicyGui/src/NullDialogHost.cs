/*
 * Provides a single shared IDialogHost that never displays anything: each of the four ShowDialog
 * overloads ignores its argument and returns false.
 */
using System.Windows;
using System.Windows.Forms;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.Windows;
using CommonDialog = System.Windows.Forms.CommonDialog;

namespace Obrotro.GroupPolicy.Gui
{
    internal sealed class NullDialogHost : IDialogHost
    {
        private static readonly IDialogHost _instance = new NullDialogHost();
        public static IDialogHost Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The constructor is private, so the static Instance is the only object of this type.
        /// </summary>
        private NullDialogHost()
        {                
        }

        public bool ShowDialog(Window dialog)
        {
            return false;
        }

        public bool ShowDialog(Form dialog)
        {
            return false;
        }

        public bool ShowDialog(CommonDialog dialog)
        {
            return false;
        }

        public bool ShowDialog(IDialogHostComponent component)
        {
            return false;
        }
    }
}
