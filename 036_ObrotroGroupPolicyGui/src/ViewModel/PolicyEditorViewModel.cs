/*
 * Drives the dialog that creates or edits a policy or a template: the constructor reads a
 * PolicyEditorSetup from a child Unity container, prepares the FilterSet for the chosen mode, and
 * builds either a multi-page Wizard for new objects or a PropertySheet for edits. Observable
 * values live in a PropertyBag whose change events are re-raised as this object's PropertyChanged,
 * so data templates bound to this view model stay current. Wizard pages call back into Validate,
 * UpdateSummary and CreatePolicy as the user moves through them, while the property sheet calls
 * UpdatePolicy on accept. Both paths commit the FilterSet, save the scope through a TaskProcessor,
 * and end by raising Accept, or Cancel when the user backs out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Obrotro.Collections;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Gui.Images;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.Windows;
using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.Presentation.Input;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class PolicyEditorViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Dispose pattern

        /// <summary>
        /// Backing fields for the custom event accessors below; each is swapped atomically with
        /// Interlocked.CompareExchange.
        /// </summary>
        private EventHandler acceptEventHandler;
        private EventHandler cancelEventHandler;
        private PropertyChangedEventHandler propertyChangedEventHandler;

        /// <summary>
        /// Clears the editor objects and Accept and Cancel subscribers, disposes the child
        /// container made in the constructor, and detaches from the bag so later bag changes no
        /// longer reach this object.
        /// </summary>
        public void Dispose()
        {
            PolicyDetailsViewModel = null;
            PropertyEditor = null;
            acceptEventHandler = null;
            cancelEventHandler = null;
            Container.Dispose();
            PropertyBag.PropertyChanged -= PropertyChangedDelegate;
            GC.SuppressFinalize(this);
        }

        #endregion

        public PolicyEditorViewModel(IUnityContainer container)
        {
            // A child container is used so registrations and disposal here stay local and the
            // caller's container is left untouched.
            Container = container.CreateChildContainer();

            PropertyBag = new PropertyBag();
            // Subscribed before any bag-backed property is assigned, so the assignments below
            // already raise PropertyChanged and run the Enabled/Disabled sync in
            // OnPropertyChanged.
            PropertyBag.PropertyChanged += PropertyChangedDelegate;

            Scope = Container.Resolve<IScope>();

            var setup = Container.Resolve<PolicyEditorSetup>();
            switch (setup.Mode)
            {
                case PolicyEditorMode.NewPolicy:
                    // The cast requires the resolved IScope to be the concrete Scope, otherwise an
                    // InvalidCastException is thrown here.
                    var newPolicyScope = (Scope)Scope;
                    var newPolicyName = GetNewPolicyName(newPolicyScope);
                    FilterSet = newPolicyScope.CreateFilterSet();
                    FilterSet.Name = newPolicyName;
                    Title = Strings.PolicyEditor_NewTitle;
                    HeaderImageId = ImageId.Policy;
                    HeaderText = Strings.PolicyEditor_NewHeader;
                    IsNewObject = true;
                    IsNewPolicy = true;
                    break;

                case PolicyEditorMode.NewPolicyFromTemplate:
                    var policyScope = (Scope)Scope;
                    var policyName = GetNewPolicyName(policyScope);
                    // Builds the policy from the chosen template under a free default name, then
                    // strips settings that do not apply to the current host.
                    FilterSet = RemoveNotApplicableSettings(TemplateManager.Apply(policyName, (Template)setup.FilterSet, policyScope));
                    Title = Strings.PolicyEditor_NewTitle;
                    HeaderImageId = ImageId.Policy;
                    HeaderText = Strings.PolicyEditor_NewHeader;
                    IsNewObject = true;
                    IsNewPolicy = true;
                    IsUsingBaseTemplate = true;
                    BaseTemplateName = setup.FilterSet.LocalizedName;
                    // Chained assignment: the template's description is stored in
                    // BaseTemplateDescription and copied onto the new policy.
                    FilterSet.Description = BaseTemplateDescription = setup.FilterSet.Description;
                    break;

                case PolicyEditorMode.EditPolicy:
                    // Editing works on the object returned by BeginEdit; changes are only kept
                    // when Commit runs in UpdatePolicy.
                    FilterSet = ((FilterSet)setup.FilterSet).BeginEdit();
                    Title = Strings.PolicyEditor_EditTitle;
                    HeaderImageId = ImageId.Policy;
                    HeaderText = Strings.PolicyEditor_EditHeader;
                    IsExistingPolicy = true;
                    // An unfiltered policy keeps its name, so the name field is locked for it.
                    IsNameFieldReadOnly = FilterSet.IsUnfiltered;
                    break;

                case PolicyEditorMode.NewTemplateFromTemplate:
                    // Template names are checked against the loaded template scope rather than
                    // against the IScope policies.
                    var templateScope = TemplateManager.LoadTemplates();
                    var templateName = GetNewTemplateName(templateScope);
                    FilterSet = RemoveNotApplicableSettings(TemplateManager.Create(templateName, setup.FilterSet));
                    Title = Strings.PolicyEditor_NewTemplateTitle;
                    HeaderImageId = ImageId.Policy;
                    HeaderText = Strings.PolicyEditor_NewTemplateHeader;
                    IsNewObject = true;
                    IsNewTemplate = true;
                    IsUsingBaseTemplate = true;
                    BaseTemplateName = setup.FilterSet.LocalizedName;
                    FilterSet.Description = BaseTemplateDescription = setup.FilterSet.Description;
                    break;

                case PolicyEditorMode.EditTemplate:
                    var template = (Template)setup.FilterSet;
                    FilterSet = template.BeginEdit();
                    Title = Strings.PolicyEditor_EditTemplateTitle;
                    HeaderImageId = ImageId.Policy;
                    HeaderText = Strings.PolicyEditor_EditTemplateHeader;
                    break;
            }

            // Seeds the bag-backed name the identity page edits; Validate writes it back to the
            // FilterSet.
            FilterSetName = FilterSet.Name;
            // Setting Disabled to true also sets Enabled to false through OnPropertyChanged, so
            // customization starts switched off.
            IsTemplateCustomizationDisabled = true;

            var childContainer = Container.CreateChildContainer();
            // These registrations exist only in this grandchild container, so only the
            // PolicyDetailsViewModel resolved from it receives the NullPolicyDetailsRefresh and
            // NullScopeSave instances as its IPolicyDetailsRefresh and IScopeSave.
            childContainer.RegisterInstance<IPolicyDetailsRefresh>(Container.Resolve<NullPolicyDetailsRefresh>());
            childContainer.RegisterInstance<IScopeSave>(Container.Resolve<NullScopeSave>());
            PolicyDetailsViewModel = childContainer.Resolve<PolicyDetailsViewModel>();
            PolicyDetailsViewModel.FilterSet = FilterSet;
            // Requires the FilterSet to be assigned first, because the reset reads
            // FilterSet.IsUnfiltered.
            ResetPolicyDetailsSelections();

            // New objects go through the wizard; EditPolicy and EditTemplate get the property
            // sheet.
            if (IsNewObject) { InitializeWizard(); }
            else { InitializePropertySheet(); }

            // Restart reruns the editor from its start and is enabled only while AllowRestart is
            // true, which CreatePolicy sets after a failed commit.
            RestartCommand = new RelayCommand(x => PropertyEditor.Start(), x => AllowRestart);
            PropertyEditor.Start();
        }

        private IUnityContainer Container { get; set; }

        PropertyBag PropertyBag { get; set; }

        #region Properties

        IScope Scope { get; set; }

        public FilterSetBase FilterSet { get; private set; }

        /// <summary>
        /// Bag-backed so edits on the identity page raise PropertyChanged; it reaches FilterSet
        /// only when Validate succeeds.
        /// </summary>
        public string FilterSetName
        {
            get { return PropertyBag.Get<string>("FilterSetName"); }
            set { PropertyBag.Set<string>("FilterSetName", value); }
        }

        public PolicyDetailsViewModel PolicyDetailsViewModel { get; private set; }

        public PropertyEditor PropertyEditor { get; private set; }

        public string Title { get; private set; }

        public ImageId HeaderImageId { get; private set; }

        public string HeaderText { get; private set; }

        public bool IsNewObject { get; private set; }

        public bool IsNewPolicy { get; private set; }

        public bool IsNewTemplate { get; private set; }

        public bool IsExistingPolicy { get; private set; }

        public bool IsUsingBaseTemplate { get; private set; }

        public bool IsNameFieldReadOnly { get; private set; }

        public string BaseTemplateName { get; private set; }

        public string BaseTemplateDescription { get; private set; }

        /// <summary>
        /// Always the inverse of IsTemplateCustomizationEnabled; OnPropertyChanged keeps the two in
        /// step whichever one is set.
        /// </summary>
        public bool IsTemplateCustomizationDisabled
        {
            get { return PropertyBag.Get<bool>("IsTemplateCustomizationDisabled"); }
            set { PropertyBag.Set<bool>("IsTemplateCustomizationDisabled", value); }
        }

        public bool IsTemplateCustomizationEnabled
        {
            get { return PropertyBag.Get<bool>("IsTemplateCustomizationEnabled"); }
            set { PropertyBag.Set<bool>("IsTemplateCustomizationEnabled", value); }
        }

        /// <summary>
        /// Filled by UpdateSummary for the summary page.
        /// </summary>
        public int ConfiguredSettingsCount
        {
            get { return PropertyBag.Get<int>("ConfiguredSettingsCount"); }
            private set { PropertyBag.Set<int>("ConfiguredSettingsCount", value); }
        }

        /// <summary>
        /// Setter of this property needs to raise PropertyChanged event
        /// because Summary page is using this property and to notify them
        /// to update the UI. TFS 360254.
        /// </summary>
        public string FilterSummaryText
        {
            get { return PropertyBag.Get<string>("FilterSummaryText"); }
            private set { PropertyBag.Set<string>("FilterSummaryText", value); }
        }

        /// <summary>
        /// RestartCommand is bound to the Restart Application and Navigate Back buttons in
        /// the Failure page.
        /// </summary>
        public ICommand RestartCommand { get; private set; }

        /// <summary>
        /// Controls whether RestartCommand can execute.
        /// </summary>
        public bool AllowRestart
        {
            get { return PropertyBag.Get<bool>("AllowRestart"); }
            private set { PropertyBag.Set<bool>("AllowRestart", value); }
        }

        /// <summary>
        /// Holds a message string, not an exception object; empty or null means the last commit or
        /// save did not fail.
        /// </summary>
        public string Exception
        {
            get { return PropertyBag.Get<string>("Exception"); }
            private set { PropertyBag.Set<string>("Exception", value); }
        }

        #endregion

        #region Factory methods

        /// <summary>
        /// Tries Count + 1 default names in order and returns the first that no existing filter set
        /// uses, compared without case. If the candidates are all different, Count names can block
        /// at most Count of them, so First finds one. Example: with two policies whose names match
        /// candidates 0 and 1, indexes 0 to 2 are tried and candidate 2 is returned.
        /// </summary>
        private static string GetNewPolicyName(Scope scope)
        {
            var name =
                (from i in Enumerable.Range(0, scope.FilterSets.Count + 1)
                 select new { Index = i, ProposedName = Strings.Policies_DefaultPolicyName(i) } into a
                 where scope.FilterSets.Any(x => String.Compare(x.Name, a.ProposedName, StringComparison.OrdinalIgnoreCase) == 0) == false
                 select a.ProposedName).First();
            return name;
        }

        /// <summary>
        /// Same search as GetNewPolicyName, over the template names in the given template scope.
        /// </summary>
        private static string GetNewTemplateName(TemplateScope scope)
        {
            var name =
                (from i in Enumerable.Range(0, scope.Templates.Count + 1)
                 select new { Index = i, ProposedName = Strings.Policies_DefaultTemplateName(i) } into a
                 where scope.Templates.Any(x => String.Compare(x.Name, a.ProposedName, StringComparison.OrdinalIgnoreCase) == 0) == false
                 select a.ProposedName).First();
            return name;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears searches and selects the All setting category; Single throws unless exactly one
        /// non-null All category exists. Filter categories are only reset for filtered sets.
        /// </summary>
        void ResetPolicyDetailsSelections()
        {
            PolicyDetailsViewModel.ClearAllSearches();
            PolicyDetailsViewModel.SelectedSettingCategory = PolicyDetailsViewModel.SettingCategories.Single(c => c != null && c.CategoryType == CategoryType.All);
            if (FilterSet.IsUnfiltered == false)
            {
                PolicyDetailsViewModel.SelectedFilterCategory = PolicyDetailsViewModel.FilterCategories.Single(c => c != null && c.CategoryType == CategoryType.All);
            }
        }

        /// <summary>
        /// Returns false to block the wizard's Next or the identity page's accept when the name
        /// cannot be applied.
        /// </summary>
        bool Validate()
        {
            try
            {
                // In this chained assignment LocalizedName is set first and Name second, so if the
                // LocalizedName setter throws, Name is left as it was.
                FilterSet.Name = FilterSet.LocalizedName = FilterSetName;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                var messageBox = new CtxMessageBox { Caption = Strings.Main_MessageBoxCaption, Icon = CtxMessageBoxIcon.Exclamation, Text = e.Message, Buttons = CtxMessageBoxButton.OK };
                Container.Resolve<IDialogHost>().ShowDialog(messageBox);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Edit mode: the Apply button is hidden, so changes are only saved by UpdatePolicy on
        /// accept, and cancel always closes after raising Cancel.
        /// </summary>
        void InitializePropertySheet()
        {
            var propertySheet = new PropertySheet
            {
                ApplyButton = { IsVisible = false },
                PreviewAcceptFunc = x => UpdatePolicy(),
                PreviewCancelFunc = x => { CancelPolicy(); return true; }
            };
            List<PropertyEditorPage> pages;
            pages = new List<PropertyEditorPage>
            {
                new PropertySheetPage
                {
                    Name = "Identity",
                    Title = Strings.PolicyEditor_IdentityPropertySheetPageTitle,
                    ContentFunc = x => CreateContent("PolicyEditorIdentityPageTemplate"),
                    PreviewAcceptFunc = x => Validate()
                },
                new PropertySheetPage
                {
                    Name = "Settings",
                    Title = Strings.PolicyEditor_SettingsPropertySheetPageTitle,
                    ContentFunc = x => CreateContent("PolicyEditorSettingsPropertySheetPageTemplate"),
                    SelectedAction = x => ResetPolicyDetailsSelections()
                }
            };
            // The Filters page is only offered when editing an existing policy, not a template.
            if (IsExistingPolicy)
            {
                pages.Add(new PropertySheetPage
                {
                    Name = "Filters",
                    Title = Strings.PolicyEditor_FiltersPropertySheetPageTitle,
                    ContentFunc = x => CreateContent("PolicyEditorFiltersPropertySheetPageTemplate"),
                    SelectedAction = x => ResetPolicyDetailsSelections()
                });
            }
            propertySheet.InitializePages(pages);
            PropertyEditor = propertySheet;
        }

        /// <summary>
        /// Page order matters: Identity, Customization, Settings, Filters, Summary, Create,
        /// Failure. CreatePolicy advances from Create to Failure with the Next button when
        /// something goes wrong.
        /// </summary>
        void InitializeWizard()
        {
            var wizard = new Wizard { IsOrientationPaneVisible = true, FinishButton = { Text = Strings.PolicyEditor_CreateButton }, PreviewCancelFunc = x => { CancelPolicy(); return true; } };
            var pages = new List<PropertyEditorPage>();
            pages.Add(new WizardPage
            {
                Name = "Identity",
                Title = Strings.PolicyEditor_PageTitleIdentity,
                InstructionText = IsNewPolicy ? Strings.PolicyEditor_IdentityPageInstructionText : Strings.PolicyEditor_TemplateIdentityPageInstructionText,
                ContentFunc = x => CreateContent("PolicyEditorIdentityPageTemplate"),
                PreviewNextFunc = x => Validate()
            });
            // Customization only applies to a new policy based on a template.
            pages.Add(new WizardPage
            {
                Name = "Customization",
                Title = Strings.PolicyEditor_PageTitleCustomization,
                InstructionText = Strings.PolicyEditor_TemplateCustomizationPageInstructionText,
                ContentFunc = x => CreateContent("PolicyEditorCustomizationPageTemplate"),
                IsSelectable = IsNewPolicy && IsUsingBaseTemplate
            });
            // For a new policy Next is enabled; for a new template Finish is enabled instead and
            // runs the owner's Next button rather than closing, so the wizard moves on toward the
            // Create step.
            pages.Add(new WizardPage
            {
                Name = "Settings",
                Title = Strings.PolicyEditor_PageTitleSettings,
                InstructionText = Strings.PolicyEditor_SettingsPageInstructionText,
                ContentFunc = x => CreateContent("PolicyEditorSettingsWizardPageTemplate"),
                NextButton = { IsEnabled = IsNewPolicy },
                FinishButton = { IsEnabled = IsNewTemplate },
                FinishAction = x => ((WizardPage)x).Owner.NextButton.Execute(),
                SelectedAction = x => ResetPolicyDetailsSelections(),
                UpdateAction = x => x.IsSelectable = IsNewPolicy && ! IsUsingBaseTemplate || IsNewPolicy && IsUsingBaseTemplate && IsTemplateCustomizationEnabled || IsNewTemplate
            });
            pages.Add(new WizardPage
            {
                Name = "Filters",
                Title = Strings.PolicyEditor_PageTitleFilters,
                InstructionText = Strings.PolicyEditor_FiltersPageInstructionText,
                ContentFunc = x => CreateContent("PolicyEditorFiltersWizardPageTemplate"),
                SelectedAction = x => ResetPolicyDetailsSelections(),
                IsSelectable = IsNewPolicy
            });
            // Selecting this page recomputes the settings count and filter summary; Finish here
            // also moves forward with Next.
            pages.Add(new WizardPage
            {
                Name = "Summary",
                Title = Strings.PolicyEditor_PageTitleSummary,
                InstructionText = IsNewPolicy ? Strings.PolicyEditor_EnablePageInstructionText : Strings.PolicyEditor_TemplateSummaryPageInstructionText,
                ContentFunc = x => CreateContent("PolicyEditorEnablePageTemplate"),
                NextButton = { IsEnabled = false },
                FinishButton = { IsEnabled = true },
                FinishAction = x => ((WizardPage)x).Owner.NextButton.Execute(),
                IsSelectable = IsNewPolicy,
                SelectedAction = x => UpdateSummary()
            });
            // Selecting Create starts the commit and save, and every button is disabled so the
            // user cannot move while it runs.
            pages.Add(new WizardPage
            {
                Name = "Create",
                Title = Strings.PolicyEditor_PageTitleCreate,
                InstructionText = IsNewPolicy ? Strings.PolicyEditor_CreatePageInstructionText : Strings.PolicyEditor_CreateTemplatePageInstructionText,
                ContentFunc = x => CreateContent("PolicyEditorCreatePageTemplate"),
                BackButton = { IsEnabled = false },
                NextButton = { IsEnabled = false },
                FinishButton = { IsEnabled = false },
                CancelButton = { IsEnabled = false },
                SelectedAction = x => CreatePolicy()
            });
            // Reached only through CreatePolicy's Next call after a failure; Cancel is the one
            // enabled button, and RestartCommand is bound here.
            pages.Add(new WizardPage
            {
                Name = "Failure",
                Title = Strings.PolicyEditor_PageTitleFailure,
                InstructionText = IsNewPolicy ? Strings.PolicyEditor_FailurePageInstructionText : Strings.PolicyEditor_TemplateFailurePageInstructionText,
                ContentFunc = x => CreateContent("PolicyEditorFailurePageTemplate"),
                BackButton = { IsEnabled = false },
                NextButton = { IsEnabled = false },
                FinishButton = { IsEnabled = false },
                CancelButton = { IsEnabled = true },
            });
            wizard.InitializePages(pages);
            PropertyEditor = wizard;
        }

        /// <summary>
        /// Wraps this view model in a ContentControl using the named data template from the
        /// resource provider, so the page's bindings resolve against this object; FindResource's
        /// result must be a DataTemplate or the cast throws.
        /// </summary>
        object CreateContent(string contentTemplateName)
        {
            return new ContentControl { Content = this, ContentTemplate = (DataTemplate)Container.Resolve<IResourceProvider>().FindResource(contentTemplateName), Focusable = false };
        }

        /// <summary>
        /// Returns the input unchanged unless the host reports IsRunningInStudio. Otherwise every
        /// configured setting whose supported versions do not match the decoded version token is
        /// reset to NotConfigured, changing the same instance that is returned.
        /// </summary>
        FilterSetBase RemoveNotApplicableSettings(FilterSetBase template)
        {
            // Only do this if we are both registered for Studio environment and registered as an environment that supports the setting.
            var rtemplate = template as FilterSetBase;
            if (rtemplate == null || Container.Resolve<HostResources>().IsRunningInStudio == false) { return template; }

            foreach (var setting in rtemplate.Settings.Values
                .Where(v => v.State != State.NotConfigured && v.Definition.SupportedVersions.Match(VersionTokenDecoder.CreateFromString("P=XD;S=XD")) == false))
            {
                setting.State = State.NotConfigured;
            }
            return rtemplate;
        }

        /// <summary>
        /// Counts configured settings and builds the filter summary.
        /// </summary>
        void UpdateSummary()
        {
            ConfiguredSettingsCount = FilterSet.Settings.Count(x => x.Value.Configured);
            // Group join of available filter kinds with the set's filters by localized name; kinds
            // with no filters are dropped and the rest are sorted by name. Example: two filters of
            // kind B and one of kind A give two items, A first, joined with ", ".
            var appliedFilters =
                from filterAttribute in FilterSet.Filters.AvailableFilters
                join filterNodes in FilterSet.Filters on filterAttribute.LocalizedName equals filterNodes.Definition.LocalizedName into filterNodeGroup
                select new { Name = filterAttribute.LocalizedName, Count = filterNodeGroup.Count() } into x2
                where x2.Count != 0
                orderby x2.Name
                select x2;
            FilterSummaryText = appliedFilters.Any() ? String.Join(", ", appliedFilters.Select(x => Strings.PolicyEditor_FilterSummaryItemTextFormat(x.Name, x.Count)).ToArray()) : Strings.PolicyEditor_FilterSummaryTextNone;
        }

        /// <summary>
        /// Wizard path: commits the FilterSet, then saves the scope on a TaskProcessor.
        /// </summary>
        void CreatePolicy()
        {
            // Clears the previous failure so a restarted run starts with no error and restart
            // disabled.
            AllowRestart = false;
            Exception = null;

            try
            {
                FilterSet.Commit();
            }
            catch (COMException)
            {
                ExitApp();
                return;
            }
            catch (Exception e)
            {
                // Other commit failures enable restart and show the message, then Next moves from
                // Create to the Failure page.
                AllowRestart = true;
                Exception = e.Message;
                ((Wizard)PropertyEditor).NextButton.Execute();
                return;
            }

            var taskProcessor = Container.Resolve<TaskProcessor>();
            taskProcessor.DoWork += (s, e) =>
            {
                Scope.Save();
            };
            // A failed save also moves to the Failure page, but AllowRestart stays false, so
            // restart is not offered; a COM error here ends the process as well.
            taskProcessor.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    Exception = ErrorMessageForSaveException(e.Error);     
                    ((Wizard)PropertyEditor).NextButton.Execute();
                    if (e.Error is COMException)
                        ExitApp();
                    return;
                }
                // Only a successful commit and save raise Accept.
                OnAccept();
            };
            taskProcessor.RunWorkerAsync();
        }

        /// <summary>
        /// Shows a fatal-error box and then kills the current process, so no finally blocks,
        /// Dispose calls or Cancel handlers run afterward.
        /// </summary>
        void ExitApp()
        {
            var messageBox = new CtxMessageBox { Caption = Strings.Main_MessageBoxCaption, Icon = CtxMessageBoxIcon.Exclamation, Text = Strings.PolicyEditor_FatalError, Buttons = CtxMessageBoxButton.OK };
            Container.Resolve<IDialogHost>().ShowDialog(messageBox);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Property sheet accept path; returning false keeps the sheet open.
        /// </summary>
        private bool UpdatePolicy()
        {
            AllowRestart = false;
            Exception = null;
            // Set by the save completion handler so the COM check below can tell a COM save error
            // from other errors.
            Exception excpType = null;
            try
            {
                FilterSet.Commit();

            }
            catch (COMException)
            {
                ExitApp();
                return false;
            }
            catch (Exception e)
            {
                var messageBox = new CtxMessageBox { Caption = Strings.Main_MessageBoxCaption, Icon = CtxMessageBoxIcon.Exclamation, Text = e.Message, Buttons = CtxMessageBoxButton.OK };
                Container.Resolve<IDialogHost>().ShowDialog(messageBox);
                return false;
            }
            var taskProcessor = Container.Resolve<TaskProcessor>();
            // Progress texts choose between policy and template wording, since only EditPolicy
            // sets IsExistingPolicy.
            if (IsExistingPolicy)
            {
                taskProcessor.Title = Strings.PolicyEditor_UpdateProgressTitle;
                taskProcessor.Message = Strings.PolicyEditor_UpdateProgressMessage;
            }
            else
            {
                taskProcessor.Title = Strings.PolicyEditor_UpdateTemplateProgressTitle;
                taskProcessor.Message = Strings.PolicyEditor_UpdateTemplateProgressMessage;
            }
            taskProcessor.UseProgressDialog = true;
            taskProcessor.DoWork += (s, e) =>
            {
                Scope.Save();
            };
            taskProcessor.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    Exception = ErrorMessageForSaveException(e.Error);
                    excpType = e.Error;
                }
            };
            taskProcessor.RunWorkerAsync();

            // Exception was cleared at the start of this method, so a non-empty value here comes
            // from the save completion handler.
            if (!String.IsNullOrEmpty(Exception))
            {
                var messageBox = new CtxMessageBox { Caption = Strings.Main_MessageBoxCaption, Icon = CtxMessageBoxIcon.Exclamation, Text = Exception, Buttons = CtxMessageBoxButton.OK };
                Container.Resolve<IDialogHost>().ShowDialog(messageBox);
                if (excpType != null && excpType is COMException)
                        ExitApp();
                return false;
            }

            // Raised only when no save error was recorded.
            OnAccept();
            return true;

         
        }

        /// <summary>
        /// Writes the exception to the trace. A DBConcurrencyException shows its own message;
        /// anything else is put into a policy or template failure text with the full exception
        /// string, and in that text only literal backslash-n pairs become real newlines.
        /// </summary>
        string ErrorMessageForSaveException(Exception e)
        {
            Trace.WriteLine(e);
            return e is DBConcurrencyException
                       ? e.Message
                       : (IsExistingPolicy
                              ? Strings.PolicyEditor_UpdateFailureDescription(e.ToString())
                              : Strings.PolicyEditor_UpdateTemplateFailureDescription(e.ToString())).Replace(@"\n", "\n");
        }

        /// <summary>
        /// Used as the cancel callback of both the wizard and the property sheet.
        /// </summary>
        void CancelPolicy()
        {
            OnCancel();
        }

        #endregion
        #region Events

        /// <summary>
        /// Lock-free add: combines the handler with the current list and retries until no other
        /// thread has replaced the field between the read and the CompareExchange.
        /// </summary>
        public event EventHandler Accept
        {
            add
            {
                EventHandler a = acceptEventHandler, b;
                do
                {
                    b = a;
                    var c = (EventHandler)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref acceptEventHandler, c, b);
                }
                while (a != b);

            }
            // Same retry loop with Delegate.Remove; removing a handler that is not subscribed
            // leaves the list as it was.
            remove
            {
                EventHandler a = acceptEventHandler, b;
                do
                {
                    b = a;
                    var c = (EventHandler)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref acceptEventHandler, c, b);
                }
                while (a != b);
            }
        }

        /// <summary>
        /// Raised once a new object has been created or edits have been saved.
        /// </summary>
        private void OnAccept()
        {
            if (acceptEventHandler != null)
                acceptEventHandler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same lock-free accessors as Accept, over cancelEventHandler.
        /// </summary>
        public event EventHandler Cancel
        {
            add
            {
                EventHandler a = cancelEventHandler, b;
                do
                {
                    b = a;
                    var c = (EventHandler)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref cancelEventHandler, c, b);
                }
                while (a != b);
            }
            remove
            {
                EventHandler a = cancelEventHandler, b;
                do
                {
                    b = a;
                    var c = (EventHandler)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref cancelEventHandler, c, b);
                }
                while (a != b);
            }
        }

        /// <summary>
        /// Raised when the user cancels the wizard or property sheet.
        /// </summary>
        private void OnCancel()
        {
            if (cancelEventHandler != null)
                cancelEventHandler(this, EventArgs.Empty);
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Forwards each bag change as this object's own PropertyChanged.
        /// </summary>
        void PropertyChangedDelegate(object s, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Same lock-free accessors as Accept, over propertyChangedEventHandler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler a = propertyChangedEventHandler, b;
                do
                {
                    b = a;
                    var c = (PropertyChangedEventHandler)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref propertyChangedEventHandler, c, b);
                }
                while (a != b);
            }
            remove
            {
                PropertyChangedEventHandler a = propertyChangedEventHandler, b;
                do
                {
                    b = a;
                    var c = (PropertyChangedEventHandler)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref propertyChangedEventHandler, c, b);
                }
                while (a != b);
            }
        }

        /// <summary>
        /// Notifies listeners first, then keeps the Enabled and Disabled flags opposite. Setting
        /// one flag sets the other, which raises this method again; the exchange ends only if the
        /// bag raises no event when a value is set to what it already holds. Example: Enabled set
        /// to true sets Disabled to false, which sets Enabled to true again.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (propertyChangedEventHandler != null)
            {
                propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
            switch (propertyName)
            {
                case "IsTemplateCustomizationEnabled":
                    IsTemplateCustomizationDisabled = !IsTemplateCustomizationEnabled;
                    break;
                case "IsTemplateCustomizationDisabled":
                    IsTemplateCustomizationEnabled = !IsTemplateCustomizationDisabled;
                    break;
            }
        }


        #endregion
    }
}
