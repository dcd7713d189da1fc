using System;
using Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox;
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.Presentation.Controls.PropertyEditors;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages
{
    /// <summary>
    /// Base of the wizard page view models: the page of the wizard, the state shared by the pages, the view of the page and
    /// the answer to a cancel request.
    /// </summary>
    public abstract class PageViewModel : ObservableBase
    {
        protected PageViewModel(MainViewModelSharedData sharedData)
        {
            SharedData = sharedData;
        }

        public MainViewModelSharedData SharedData { get; }

        public WizardPage WizardPage { get; protected set; }

        /// <summary>
        /// The dispatcher of the thread that created the page, which owns its view; handlers of engine events call back on it.
        /// </summary>
        protected System.Windows.Threading.Dispatcher Dispatcher { get; } = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Called when the user cancels the wizard on this page; returns whether the wizard may close.
        /// </summary>
        public bool NotifyCancel()
        {
            return ProcessCancel();
        }

        /// <summary>
        /// Asks the user to confirm the cancel.
        /// </summary>
        protected virtual bool ProcessCancel()
        {
            if (SharedData?.DialogHost == null)
            {
                return true;
            }

            var dialog = new SetupDialogWindowModel
            {
                Caption = Resources.Title,
                Text = Resources.ConfirmCancel,
                Icon = MessageDialogIcon.Query,
                Buttons = MessageDialogButton.YesNo
            };

            return SharedData.DialogHost.ShowDialog(dialog);
        }

        /// <summary>
        /// Creates the view of the page: the type named like the view model without its "Model" suffix, in the same namespace
        /// and assembly, with the view model as its data context.
        /// </summary>
        protected object CreatePageContent()
        {
            var viewModelType = GetType();
            var viewTypeName = viewModelType.FullName.EndsWith("Model", StringComparison.Ordinal)
                ? viewModelType.FullName.Substring(0, viewModelType.FullName.Length - "Model".Length)
                : viewModelType.FullName + "View";
            var viewType = viewModelType.Assembly.GetType(viewTypeName, true);
            var view = (System.Windows.FrameworkElement)Activator.CreateInstance(viewType);
            view.DataContext = this;
            return view;
        }
    }
}
