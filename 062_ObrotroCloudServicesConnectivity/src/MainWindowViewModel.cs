/*
 * Builds the main window's view model. It resets the shared results to an empty array and creates
 * the testing and results pages over the same shared data object. Their wizard pages are handed,
 * in that order, to a wizard whose cancel and finish actions both run the close action, with its
 * orientation and navigation panes hidden.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Obrotro.Presentation.Input;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages;
using Obrotro.CloudServices.ConnectivityCheck.Shared.UI;
using Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Pages;
using Resources = Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Resources;

namespace Obrotro.CloudServices.ConnectivityCheck.UI
{
    public class MainWindowViewModel : WindowViewModel
    {
        private IReadOnlyList<PageViewModel> Pages { get; }
        public string Title { get; }
        public bool DisableWindow { get; }
        public ICommand CloseCommand { get; }

        public ConnectivityCheckSharedData SharedData { get; }

        public Wizard Wizard { get; }

        public MainWindowViewModel(ConnectivityCheckSharedData sharedData)
        {
            Title = Resources.MainWindow_Title;
            SharedData = sharedData;
            // Set before the pages are constructed, so both pages start from an empty, non-null
            // result list.
            SharedData.Results = new ResultItemViewModel[0];

            // The array order is the wizard's page order: testing first, then results.
            Pages = new PageViewModel[]
            {
                new TestingConnectivityViewModel(SharedData),
                new ResultsViewModel(SharedData)
            };

            CloseCommand = new SimpleCommand(InvokeCloseAction);

            Wizard = CreateWizard();
            // The pages are given to the wizard before Start, so it has its page sequence when it
            // begins.
            Wizard.InitializePages(Pages.Select(x => x.WizardPage));
            Wizard.Start();
        }
        
        private Wizard CreateWizard()
        {
            var wizard = new Wizard
            {
                CancelAction = x => InvokeCloseAction(),
                FinishAction = x => InvokeCloseAction(),
            };
            wizard.IsOrientationPaneVisible = false;
            wizard.IsNavigationPaneVisible = false;
            
            return wizard;
        }
    }
}
