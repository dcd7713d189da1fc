/*
 * Backs the wizard's last page, which can only be selected once the shared data reports success.
 * On selection it picks its message from the installation manager's restart flag, and a cancel on
 * this page closes the wizard without asking.
 */
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;
using Obrotro.Presentation.Controls.PropertyEditors;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.SuccessPage
{
    /// <summary>
    /// Last page after a successful install: says so, and whether a restart is needed; Close ends the wizard.
    /// </summary>
    public sealed class SuccessPageViewModel : PageViewModel
    {
        public SuccessPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
            // Only Finish shows, labelled Close. Back, Next and Cancel stay hidden and disabled.
            WizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                InstructionText = Resources.SuccessPage_InstructionText,
                ContentFunc = _ => CreatePageContent(),
                BackButton = { IsEnabled = false, IsVisible = false },
                NextButton = { IsEnabled = false, IsVisible = false },
                FinishButton =
                {
                    IsEnabled = true,
                    IsVisible = true,
                    Text = Resources.CloseButtonText
                },
                CancelButton = { IsEnabled = false, IsVisible = false },
                SelectedAction = _ => ProcessPageSelected(),
                UpdateAction = x => x.IsSelectable = SharedData.Success
            };
        }

        /// <summary>
        /// Written only when the page is selected, so the restart flag is read at that moment.
        /// </summary>
        public string Message
        {
            get => Get(() => Message);
            private set => Set(() => Message, value);
        }

        /// <summary>
        /// The install is finished, so cancel closes at once instead of asking with the base
        /// class's Yes/No dialog.
        /// </summary>
        protected override bool ProcessCancel()
        {
            return true;
        }

        private void ProcessPageSelected()
        {
            Message = SharedData.InstallationManager.RestartRequired
                ? Resources.SuccessPage_RestartRequired
                : Resources.SuccessPage_Succeeded;
        }
    }
}
