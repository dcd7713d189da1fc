/*
 * Provides the view model for a wizard page that shows a license agreement and gates the Next
 * button on the user accepting it. The constructor sets up the page's buttons and actions, then
 * registers a callback that calls the page's Update whenever EulaAcccepted changes. The page's
 * UpdateAction sets Next's IsEnabled to EulaAcccepted. When the page is selected, an RTF resource
 * matching the UI culture is loaded into a FlowDocument and exposed through EulaDocument.
 */
using Obrotro.ObservableObject;
using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages;
using System;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using Obrotro.CloudServices.SetupTools.Setup.Properties;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.EulaPage
{
    /// <summary>
    /// The view model for the EULA page
    /// </summary>
    public sealed class EulaPageViewModel : PageViewModel
    {
        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public EulaPageViewModel(MainViewModelSharedData sharedData) 
            : base(sharedData)
        {
            // Wizard page model
            var wizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                InstructionText = Resources.EulaPage_InstructionText,
                ContentFunc = x => CreatePageContent(), //factory function to get us content
                BackButton =
                {
                    IsEnabled = false,
                    IsVisible = false,
                },
                NextButton =
                {
                    IsEnabled = false,
                    IsVisible = true,
                    Text = Resources.Next
                },
                FinishButton =
                {
                    IsEnabled = false,
                    IsVisible = false,
                },
                CancelButton =
                {
                    IsEnabled = true,
                    IsVisible = true,
                },
                //do stuff when the page is selected
                SelectedAction = (x) => ProcessPageSelected(),
                UpdateAction = (x) => { x.NextButton.IsEnabled = EulaAcccepted; },
                FinishAction = (x) => WizardPage.NextButton.Execute()
            };
            // FinishAction reads WizardPage only when it runs, so the property must be assigned
            // here before any finish can happen.
            WizardPage = wizardPage;

            // Setup property changed callbacks
            WhenPropertyChanges(() => EulaAcccepted, 
                x => wizardPage.Update());

            InvokeAllRegisteredActions();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the EulaDocument
        /// </summary>
        public FlowDocument EulaDocument
        {
            get { return Get(() => EulaDocument); }
            private set { Set(() => EulaDocument, value); }
        }

        /// <summary>
        /// Gets or sets the EulaAcccepted
        /// </summary>
        public bool EulaAcccepted
        {
            get { return Get(() => EulaAcccepted); }
            // The setter is public so the view can write the user's choice; the constructor's
            // WhenPropertyChanges callback watches this property.
            set { Set(() => EulaAcccepted, value); }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Call when the page is selected
        /// </summary>
        private void ProcessPageSelected()
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Verbose, "EulaPageViewModel.ProcessPageSelected - entry");
            var currentUICulture = CultureInfo.CurrentUICulture;
            // Lookup order runs from most to least specific, with "en" as the last fallback; for
            // example, fr-CA tries fr-CA, then fr, then en.
            var names = new[] { currentUICulture.Name, currentUICulture.TwoLetterISOLanguageName, "en" };

            var resourcesNamespace = typeof(SetupApplication).Namespace + ".Resources";
            // Dashes become underscores, so fr-CA looks up
            // "<namespace>.Resources.fr_CA.EULA_pointer.rtf". Because the query is lazy,
            // FirstOrDefault stops at the first stream found and no later names are opened.
            var resourceStream = 
                names
                    .Select(name => name.Replace('-', '_'))
                    .Select(name => string.Format("{0}.{1}.EULA_pointer.rtf", resourcesNamespace, name))
                    .Select(name => Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                    .FirstOrDefault(stream => stream != null); //first stream found

            //if the resource can't be found, just punt
            if (resourceStream == null)
                return;

            // If no resource matched, the method returned above, leaving EulaDocument unchanged
            // and skipping the exit log entry.
            var flowDocument = new FlowDocument();
            var textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            // The range spans the whole empty document, so Load fills it with the parsed RTF
            // content.
            textRange.Load(resourceStream, DataFormats.Rtf);

            // The document is assigned only after it is fully loaded, so readers of EulaDocument
            // never see it half-filled.
            EulaDocument = flowDocument;
            SharedData.MetaInstallerLogger.Write(LogEntryType.Verbose, "EulaPageViewModel.ProcessPageSelected - exit");
        }
        #endregion
    }
}
