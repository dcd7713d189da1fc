using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Obrotro.GroupPolicy.Gui.Resources
{
    /// <summary>
    /// Provides strongly typed access to the localized strings of the Gui
    /// </summary>
    [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
    [DebuggerNonUserCode]
    internal class Strings
    {
        private static ResourceManager _resourceManager;
        private static CultureInfo _culture;

        private Strings()
        {
        }

        /// <summary>
        /// Gets the resource manager used to look up the strings
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    ResourceManager resourceManager = new ResourceManager("Obrotro.GroupPolicy.Gui.Resources.Strings", typeof(Strings).Assembly);
                    _resourceManager = resourceManager;
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// Gets or sets the culture used for lookups and formatting
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return _culture; }
            set { _culture = value; }
        }

        /// <summary>
        /// Formats a string using the current culture
        /// </summary>
        public static string Format(string format, params object[] args)
        {
            return string.Format(Culture, format, args);
        }

        public static string FilterEditor_AddFilterElementButton
        {
            get { return Strings.Raw.FilterEditor_AddFilterElementButton; }
        }

        public static string FilterEditor_EditFilterElementButton
        {
            get { return Strings.Raw.FilterEditor_EditFilterElementButton; }
        }

        public static string FilterEditor_EditHeader(string filterType)
        {
            return Format(Strings.Raw.FilterEditor_EditHeader, new object[] { filterType });
        }

        public static string FilterEditor_EditTitle
        {
            get { return Strings.Raw.FilterEditor_EditTitle; }
        }

        public static string FilterEditor_FilterElementDisabled
        {
            get { return Strings.Raw.FilterEditor_FilterElementDisabled; }
        }

        public static string FilterEditor_FilterElementEnabled
        {
            get { return Strings.Raw.FilterEditor_FilterElementEnabled; }
        }

        public static string FilterEditor_FilterElementsLabel
        {
            get { return Strings.Raw.FilterEditor_FilterElementsLabel; }
        }

        public static string FilterEditor_NewHeader(string filterType)
        {
            return Format(Strings.Raw.FilterEditor_NewHeader, new object[] { filterType });
        }

        public static string FilterEditor_NewTitle
        {
            get { return Strings.Raw.FilterEditor_NewTitle; }
        }

        public static string FilterEditor_RemoveFilterElementButton
        {
            get { return Strings.Raw.FilterEditor_RemoveFilterElementButton; }
        }

        public static string FilterElementEditor_Allow
        {
            get { return Strings.Raw.FilterElementEditor_Allow; }
        }

        public static string FilterElementEditor_CommentLabel
        {
            get { return Strings.Raw.FilterElementEditor_CommentLabel; }
        }

        public static string FilterElementEditor_Deny
        {
            get { return Strings.Raw.FilterElementEditor_Deny; }
        }

        public static string FilterElementEditor_EditHeader(string filterType)
        {
            return Format(Strings.Raw.FilterElementEditor_EditHeader, new object[] { filterType });
        }

        public static string FilterElementEditor_EditTitle
        {
            get { return Strings.Raw.FilterElementEditor_EditTitle; }
        }

        public static string FilterElementEditor_EnableCheckBox
        {
            get { return Strings.Raw.FilterElementEditor_EnableCheckBox; }
        }

        public static string FilterElementEditor_NewHeader(string filterType)
        {
            return Format(Strings.Raw.FilterElementEditor_NewHeader, new object[] { filterType });
        }

        public static string FilterElementEditor_NewTitle
        {
            get { return Strings.Raw.FilterElementEditor_NewTitle; }
        }

        public static string GpmcModeling_ComputerColumn
        {
            get { return Strings.Raw.GpmcModeling_ComputerColumn; }
        }

        public static string GpmcModeling_LastRefreshTimeColumn
        {
            get { return Strings.Raw.GpmcModeling_LastRefreshTimeColumn; }
        }

        public static string GpmcModeling_NameColumn
        {
            get { return Strings.Raw.GpmcModeling_NameColumn; }
        }

        public static string GpmcModeling_UserColumn
        {
            get { return Strings.Raw.GpmcModeling_UserColumn; }
        }

        public static string GpmcQueryResultScopeNode_DeleteNodeCaption
        {
            get { return Strings.Raw.GpmcQueryResultScopeNode_DeleteNodeCaption; }
        }

        public static string GpmcQueryResultScopeNode_DeleteNodeText
        {
            get { return Strings.Raw.GpmcQueryResultScopeNode_DeleteNodeText; }
        }

        public static string GpmcScopeNode_DisplayName
        {
            get { return Strings.Raw.GpmcScopeNode_DisplayName; }
        }

        public static string GpmcScopeNode_ModelingWizardActionDescription
        {
            get { return Strings.Raw.GpmcScopeNode_ModelingWizardActionDescription; }
        }

        public static string GpmcScopeNode_ModelingWizardActionDisplayName
        {
            get { return Strings.Raw.GpmcScopeNode_ModelingWizardActionDisplayName; }
        }

        public static string Main_CancelButton
        {
            get { return Strings.Raw.Main_CancelButton; }
        }

        public static string Main_MessageBoxCaption
        {
            get { return Strings.Raw.Main_MessageBoxCaption; }
        }

        public static string Main_OKButton
        {
            get { return Strings.Raw.Main_OKButton; }
        }

        public static string Main_TaskProcessorMessage
        {
            get { return Strings.Raw.Main_TaskProcessorMessage; }
        }

        public static string Main_TaskProcessorTitle
        {
            get { return Strings.Raw.Main_TaskProcessorTitle; }
        }

        public static string Policies_ComputerPoliciesHeader
        {
            get { return Strings.Raw.Policies_ComputerPoliciesHeader; }
        }

        public static string Policies_ComputerPoliciesSearchHint
        {
            get { return Strings.Raw.Policies_ComputerPoliciesSearchHint; }
        }

        public static string Policies_DecreasePriorityButton
        {
            get { return Strings.Raw.Policies_DecreasePriorityButton; }
        }

        public static string Policies_DeleteButton
        {
            get { return Strings.Raw.Policies_DeleteButton; }
        }

        public static string Policies_DeletePolicyCaption
        {
            get { return Strings.Raw.Policies_DeletePolicyCaption; }
        }

        public static string Policies_DeletePolicyText(string policyName)
        {
            return Format(Strings.Raw.Policies_DeletePolicyText, new object[] { policyName });
        }

        public static string Policies_DescriptionColumn
        {
            get { return Strings.Raw.Policies_DescriptionColumn; }
        }

        public static string Policies_DisableButton
        {
            get { return Strings.Raw.Policies_DisableButton; }
        }

        public static string Policies_EditButton
        {
            get { return Strings.Raw.Policies_EditButton; }
        }

        public static string Policies_EnableButton
        {
            get { return Strings.Raw.Policies_EnableButton; }
        }

        public static string Policies_EnabledColumn
        {
            get { return Strings.Raw.Policies_EnabledColumn; }
        }

        public static string Policies_IncreasePriorityButton
        {
            get { return Strings.Raw.Policies_IncreasePriorityButton; }
        }

        public static string Policies_NameColumn
        {
            get { return Strings.Raw.Policies_NameColumn; }
        }

        public static string Policies_NewButton
        {
            get { return Strings.Raw.Policies_NewButton; }
        }

        public static string Policies_PoliciesHeader
        {
            get { return Strings.Raw.Policies_PoliciesHeader; }
        }

        public static string Policies_PoliciesLabel
        {
            get { return Strings.Raw.Policies_PoliciesLabel; }
        }

        public static string Policies_PoliciesSearchHint
        {
            get { return Strings.Raw.Policies_PoliciesSearchHint; }
        }

        public static string Policies_PriorityColumn
        {
            get { return Strings.Raw.Policies_PriorityColumn; }
        }

        public static string Policies_UserPoliciesHeader
        {
            get { return Strings.Raw.Policies_UserPoliciesHeader; }
        }

        public static string Policies_UserPoliciesSearchHint
        {
            get { return Strings.Raw.Policies_UserPoliciesSearchHint; }
        }

        public static string Policies_PolicyTemplateSearchHint
        {
            get { return Strings.Raw.Policies_PolicyTemplateSearchHint; }
        }

        public static string PolicyDetails_ActiveFiltersCategory
        {
            get { return Strings.Raw.PolicyDetails_ActiveFiltersCategory; }
        }

        public static string PolicyDetails_ActiveFiltersLabel
        {
            get { return Strings.Raw.PolicyDetails_ActiveFiltersLabel; }
        }

        public static string PolicyDetails_ActiveSettingsCategory
        {
            get { return Strings.Raw.PolicyDetails_ActiveSettingsCategory; }
        }

        public static string PolicyDetails_ActiveSettingsLabel
        {
            get { return Strings.Raw.PolicyDetails_ActiveSettingsLabel; }
        }

        public static string PolicyDetails_AddFilterLink
        {
            get { return Strings.Raw.PolicyDetails_AddFilterLink; }
        }

        public static string PolicyDetails_AddSettingLink
        {
            get { return Strings.Raw.PolicyDetails_AddSettingLink; }
        }

        public static string PolicyDetails_AllFiltersCategory
        {
            get { return Strings.Raw.PolicyDetails_AllFiltersCategory; }
        }

        public static string PolicyDetails_AllSettingsCategory
        {
            get { return Strings.Raw.PolicyDetails_AllSettingsCategory; }
        }

        public static string PolicyDetails_EditFilterLink
        {
            get { return Strings.Raw.PolicyDetails_EditFilterLink; }
        }

        public static string PolicyDetails_EditSettingLink
        {
            get { return Strings.Raw.PolicyDetails_EditSettingLink; }
        }

        public static string PolicyDetails_FilterCategoriesLabel
        {
            get { return Strings.Raw.PolicyDetails_FilterCategoriesLabel; }
        }

        public static string PolicyDetails_FiltersLabel
        {
            get { return Strings.Raw.PolicyDetails_FiltersLabel; }
        }

        public static string PolicyDetails_FiltersTabItem
        {
            get { return Strings.Raw.PolicyDetails_FiltersTabItem; }
        }

        public static string PolicyDetails_RemoveFilterCaption
        {
            get { return Strings.Raw.PolicyDetails_RemoveFilterCaption; }
        }

        public static string PolicyDetails_RemoveFilterLink
        {
            get { return Strings.Raw.PolicyDetails_RemoveFilterLink; }
        }

        public static string PolicyDetails_RemoveFilterText(string filterType)
        {
            return Format(Strings.Raw.PolicyDetails_RemoveFilterText, new object[] { filterType });
        }

        public static string PolicyDetails_RemoveSettingCaption
        {
            get { return Strings.Raw.PolicyDetails_RemoveSettingCaption; }
        }

        public static string PolicyDetails_RemoveSettingLink
        {
            get { return Strings.Raw.PolicyDetails_RemoveSettingLink; }
        }

        public static string PolicyDetails_RemoveSettingText(string settingName)
        {
            return Format(Strings.Raw.PolicyDetails_RemoveSettingText, new object[] { settingName });
        }

        public static string PolicyDetails_SearchHint(string searchScope)
        {
            return Format(Strings.Raw.PolicyDetails_SearchHint, new object[] { searchScope });
        }

        public static string PolicyDetails_SettingCategoriesLabel
        {
            get { return Strings.Raw.PolicyDetails_SettingCategoriesLabel; }
        }

        public static string PolicyDetails_SettingsLabel
        {
            get { return Strings.Raw.PolicyDetails_SettingsLabel; }
        }

        public static string PolicyDetails_SettingsTabItem
        {
            get { return Strings.Raw.PolicyDetails_SettingsTabItem; }
        }

        public static string PolicyDetails_SummaryTabItem
        {
            get { return Strings.Raw.PolicyDetails_SummaryTabItem; }
        }

        public static string PolicyDetails_UnfilteredPolicyFiltersNote
        {
            get { return Strings.Raw.PolicyDetails_UnfilteredPolicyFiltersNote; }
        }

        public static string PolicyDetails_ZeroOrMultiplePoliciesSelected
        {
            get { return Strings.Raw.PolicyDetails_ZeroOrMultiplePoliciesSelected; }
        }

        public static string PolicyEditor_CreateDescription
        {
            get { return Strings.Raw.PolicyEditor_CreateDescription; }
        }

        public static string PolicyEditor_CreatePageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_CreatePageInstructionText; }
        }

        public static string PolicyEditor_DescriptionLabel
        {
            get { return Strings.Raw.PolicyEditor_DescriptionLabel; }
        }

        public static string PolicyEditor_EditHeader
        {
            get { return Strings.Raw.PolicyEditor_EditHeader; }
        }

        public static string PolicyEditor_EditTitle
        {
            get { return Strings.Raw.PolicyEditor_EditTitle; }
        }

        public static string PolicyEditor_EnableCheckBox
        {
            get { return Strings.Raw.PolicyEditor_EnableCheckBox; }
        }

        public static string PolicyEditor_EnableDescription
        {
            get { return Strings.Raw.PolicyEditor_EnableDescription; }
        }

        public static string PolicyEditor_EnablePageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_EnablePageInstructionText; }
        }

        public static string PolicyEditor_ErrorLabel
        {
            get { return Strings.Raw.PolicyEditor_ErrorLabel; }
        }

        public static string PolicyEditor_CreateFailureDescription
        {
            get { return Strings.Raw.PolicyEditor_CreateFailureDescription; }
        }

        public static string PolicyEditor_FailurePageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_FailurePageInstructionText; }
        }

        public static string PolicyEditor_FiltersPageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_FiltersPageInstructionText; }
        }

        public static string PolicyEditor_IdentityPageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_IdentityPageInstructionText; }
        }

        public static string PolicyEditor_NameLabel
        {
            get { return Strings.Raw.PolicyEditor_NameLabel; }
        }

        public static string PolicyEditor_NewHeader
        {
            get { return Strings.Raw.PolicyEditor_NewHeader; }
        }

        public static string PolicyEditor_NewTitle
        {
            get { return Strings.Raw.PolicyEditor_NewTitle; }
        }

        public static string PolicyEditor_RemainingSteps
        {
            get { return Strings.Raw.PolicyEditor_RemainingSteps; }
        }

        public static string PolicyEditor_RemainingSteps1
        {
            get { return Strings.Raw.PolicyEditor_RemainingSteps1; }
        }

        public static string PolicyEditor_RemainingSteps2
        {
            get { return Strings.Raw.PolicyEditor_RemainingSteps2; }
        }

        public static string PolicyEditor_RemainingSteps3
        {
            get { return Strings.Raw.PolicyEditor_RemainingSteps3; }
        }

        public static string PolicyEditor_RestartButton
        {
            get { return Strings.Raw.PolicyEditor_RestartButton; }
        }

        public static string PolicyEditor_CreateButton
        {
            get { return Strings.Raw.PolicyEditor_CreateButton; }
        }

        public static string PolicyEditor_SettingsPageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_SettingsPageInstructionText; }
        }

        public static string SettingEditor_CommentTabItem
        {
            get { return Strings.Raw.SettingEditor_CommentTabItem; }
        }

        public static string SettingEditor_EditTitle
        {
            get { return Strings.Raw.SettingEditor_EditTitle; }
        }

        public static string SettingEditor_HelpTabItem
        {
            get { return Strings.Raw.SettingEditor_HelpTabItem; }
        }

        public static string SettingEditor_NewTitle
        {
            get { return Strings.Raw.SettingEditor_NewTitle; }
        }

        public static string SettingEditor_UseDefaultValueCheckBox
        {
            get { return Strings.Raw.SettingEditor_UseDefaultValueCheckBox; }
        }

        public static string ModelingWizard_AdvancedSimulationOptionsPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_AdvancedSimulationOptionsPageInstructionText; }
        }

        public static string ModelingWizard_AlternateActiveDirectoryPathsPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_AlternateActiveDirectoryPathsPageInstructionText; }
        }

        public static string ModelingWizard_ComputerSecurityGroupsPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_ComputerSecurityGroupsPageInstructionText; }
        }

        public static string ModelingWizard_DomainControllerSelectionPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_DomainControllerSelectionPageInstructionText; }
        }

        public static string ModelingWizard_FilterEvidenceSelectionsPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_FilterEvidenceSelectionsPageInstructionText; }
        }

        public static string ModelingWizard_SummaryPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_SummaryPageInstructionText; }
        }

        public static string ModelingWizard_UserAndComputerSelectionPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_UserAndComputerSelectionPageInstructionText; }
        }

        public static string ModelingWizard_UserSecurityGroupsPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_UserSecurityGroupsPageInstructionText; }
        }

        public static string ModelingWizard_WmiFiltersForComputersPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_WmiFiltersForComputersPageInstructionText; }
        }

        public static string ModelingWizard_WmiFiltersForUsersPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_WmiFiltersForUsersPageInstructionText; }
        }

        public static string ModelingWizard_Xaml_0001
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0001; }
        }

        public static string ModelingWizard_Xaml_0002
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0002; }
        }

        public static string ModelingWizard_Xaml_0003
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0003; }
        }

        public static string ModelingWizard_Xaml_0004
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0004; }
        }

        public static string ModelingWizard_Xaml_0005
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0005; }
        }

        public static string ModelingWizard_Xaml_0006
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0006; }
        }

        public static string ModelingWizard_Xaml_0007
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0007; }
        }

        public static string ModelingWizard_Xaml_0008
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0008; }
        }

        public static string ModelingWizard_Xaml_0009
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0009; }
        }

        public static string ModelingWizard_Xaml_0010
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0010; }
        }

        public static string ModelingWizard_Xaml_0011
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0011; }
        }

        public static string ModelingWizard_Xaml_0012
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0012; }
        }

        public static string ModelingWizard_Xaml_0013
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0013; }
        }

        public static string ModelingWizard_Xaml_0014
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0014; }
        }

        public static string ModelingWizard_Xaml_0015
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0015; }
        }

        public static string ModelingWizard_Xaml_0016
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0016; }
        }

        public static string ModelingWizard_Xaml_0017
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0017; }
        }

        public static string ModelingWizard_Xaml_0018
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0018; }
        }

        public static string ModelingWizard_Xaml_0020
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0020; }
        }

        public static string ModelingWizard_Xaml_0021
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0021; }
        }

        public static string ModelingWizard_Xaml_0022
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0022; }
        }

        public static string ModelingWizard_Xaml_0023
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0023; }
        }

        public static string ModelingWizard_Xaml_0024
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0024; }
        }

        public static string ModelingWizard_Xaml_0025
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0025; }
        }

        public static string ModelingWizard_Xaml_0026
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0026; }
        }

        public static string ModelingWizard_Xaml_0027
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0027; }
        }

        public static string ModelingWizard_Xaml_0028
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0028; }
        }

        public static string ModelingWizard_Xaml_0029
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0029; }
        }

        public static string ModelingWizard_Xaml_0030
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0030; }
        }

        public static string ModelingWizard_Xaml_0031
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0031; }
        }

        public static string ModelingWizard_Xaml_0032
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0032; }
        }

        public static string ModelingWizard_Xaml_0033
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0033; }
        }

        public static string ModelingWizard_Xaml_0034
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0034; }
        }

        public static string ModelingWizard_Xaml_0035
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0035; }
        }

        public static string ModelingWizard_Xaml_0036
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0036; }
        }

        public static string ModelingWizard_Xaml_0037
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0037; }
        }

        public static string ModelingWizard_Xaml_0038
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0038; }
        }

        public static string ModelingWizard_Xaml_0039
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0039; }
        }

        public static string ModelingWizard_Xaml_0040
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0040; }
        }

        public static string ModelingWizard_Xaml_0041
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0041; }
        }

        public static string ModelingWizard_Xaml_0042
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0042; }
        }

        public static string ModelingWizard_Xaml_0043
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0043; }
        }

        public static string ModelingWizard_Xaml_0044
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0044; }
        }

        public static string ModelingWizard_Xaml_0045
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0045; }
        }

        public static string ModelingWizard_Xaml_0046
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0046; }
        }

        public static string ModelingWizard_Xaml_0047
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0047; }
        }

        public static string ModelingWizard_Xaml_0048
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0048; }
        }

        public static string ModelingWizard_Xaml_0049
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0049; }
        }

        public static string ModelingWizard_Xaml_0050
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0050; }
        }

        public static string ModelingWizard_Xaml_0051
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0051; }
        }

        public static string ModelingWizard_Xaml_0052
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0052; }
        }

        public static string ModelingWizard_Xaml_0053
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0053; }
        }

        public static string ModelingWizard_Xaml_0054
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0054; }
        }

        public static string ModelingWizard_Xaml_0055
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0055; }
        }

        public static string ModelingWizard_Xaml_0056
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0056; }
        }

        public static string ModelingWizard_Xaml_0057
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0057; }
        }

        public static string ModelingWizard_Xaml_0058
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0058; }
        }

        public static string ModelingWizard_SkipToFinalPageLabel
        {
            get { return Strings.Raw.ModelingWizard_SkipToFinalPageLabel; }
        }

        public static string ModelingWizard_Xaml_0060
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0060; }
        }

        public static string ModelingWizard_Xaml_0061
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0061; }
        }

        public static string ModelingWizard_Xaml_0062
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0062; }
        }

        public static string ModelingWizard_Xaml_0063
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0063; }
        }

        public static string ModelingWizard_Xaml_0064
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0064; }
        }

        public static string ModelingWizard_Xaml_0065
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0065; }
        }

        public static string ModelingWizard_Xaml_0066
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0066; }
        }

        public static string ModelingWizard_AccessGatewayGroupBoxHeader
        {
            get { return Strings.Raw.ModelingWizard_AccessGatewayGroupBoxHeader; }
        }

        public static string ModelingWizard_AccessGatewayCheckBoxName
        {
            get { return Strings.Raw.ModelingWizard_AccessGatewayCheckBoxName; }
        }

        public static string ModelingWizard_AccessGatewayFarmNameLabel
        {
            get { return Strings.Raw.ModelingWizard_AccessGatewayFarmNameLabel; }
        }

        public static string ModelingWizard_AccessGatewayTagsLabel
        {
            get { return Strings.Raw.ModelingWizard_AccessGatewayTagsLabel; }
        }

        public static string ModelingWizard_Xaml_0071
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0071; }
        }

        public static string ModelingWizard_Xaml_0072
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0072; }
        }

        public static string ModelingWizard_Xaml_0074
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0074; }
        }

        public static string ModelingWizard_Xaml_0075
        {
            get { return Strings.Raw.ModelingWizard_Xaml_0075; }
        }

        public static string ModelingWizard_Site_None
        {
            get { return Strings.Raw.ModelingWizard_Site_None; }
        }

        public static string ModelingWizard_Summary_AccessGatewayFarmName
        {
            get { return Strings.Raw.ModelingWizard_Summary_AccessGatewayFarmName; }
        }

        public static string ModelingWizard_Summary_AccessGatewayInUse
        {
            get { return Strings.Raw.ModelingWizard_Summary_AccessGatewayInUse; }
        }

        public static string ModelingWizard_Summary_AccessGatewayTags
        {
            get { return Strings.Raw.ModelingWizard_Summary_AccessGatewayTags; }
        }

        public static string ModelingWizard_Summary_ClientIPAddress
        {
            get { return Strings.Raw.ModelingWizard_Summary_ClientIPAddress; }
        }

        public static string ModelingWizard_Summary_ClientName
        {
            get { return Strings.Raw.ModelingWizard_Summary_ClientName; }
        }

        public static string ModelingWizard_Summary_ComputerContainer
        {
            get { return Strings.Raw.ModelingWizard_Summary_ComputerContainer; }
        }

        public static string ModelingWizard_Summary_ComputerLocation
        {
            get { return Strings.Raw.ModelingWizard_Summary_ComputerLocation; }
        }

        public static string ModelingWizard_Summary_ComputerName
        {
            get { return Strings.Raw.ModelingWizard_Summary_ComputerName; }
        }

        public static string ModelingWizard_Summary_DesktopGroup
        {
            get { return Strings.Raw.ModelingWizard_Summary_DesktopGroup; }
        }

        public static string ModelingWizard_Summary_DesktopKind
        {
            get { return Strings.Raw.ModelingWizard_Summary_DesktopKind; }
        }

        public static string ModelingWizard_Summary_DesktopTags
        {
            get { return Strings.Raw.ModelingWizard_Summary_DesktopTags; }
        }

        public static string ModelingWizard_Summary_LoopbackMode
        {
            get { return Strings.Raw.ModelingWizard_Summary_LoopbackMode; }
        }

        public static string ModelingWizard_Summary_LoopbackMode_Merge
        {
            get { return Strings.Raw.ModelingWizard_Summary_LoopbackMode_Merge; }
        }

        public static string ModelingWizard_Summary_LoopbackMode_None
        {
            get { return Strings.Raw.ModelingWizard_Summary_LoopbackMode_None; }
        }

        public static string ModelingWizard_Summary_LoopbackMode_Replace
        {
            get { return Strings.Raw.ModelingWizard_Summary_LoopbackMode_Replace; }
        }

        public static string ModelingWizard_Summary_No
        {
            get { return Strings.Raw.ModelingWizard_Summary_No; }
        }

        public static string ModelingWizard_Summary_NotSpecified
        {
            get { return Strings.Raw.ModelingWizard_Summary_NotSpecified; }
        }

        public static string ModelingWizard_Summary_SiteName
        {
            get { return Strings.Raw.ModelingWizard_Summary_SiteName; }
        }

        public static string ModelingWizard_Summary_SlowNetworkSimulation
        {
            get { return Strings.Raw.ModelingWizard_Summary_SlowNetworkSimulation; }
        }

        public static string ModelingWizard_Summary_UserContainer
        {
            get { return Strings.Raw.ModelingWizard_Summary_UserContainer; }
        }

        public static string ModelingWizard_Summary_UserLocation
        {
            get { return Strings.Raw.ModelingWizard_Summary_UserLocation; }
        }

        public static string ModelingWizard_Summary_UserName
        {
            get { return Strings.Raw.ModelingWizard_Summary_UserName; }
        }

        public static string ModelingWizard_Summary_UserSecurityGroups
        {
            get { return Strings.Raw.ModelingWizard_Summary_UserSecurityGroups; }
        }

        public static string ModelingWizard_Summary_WmiFiltersForUsers
        {
            get { return Strings.Raw.ModelingWizard_Summary_WmiFiltersForUsers; }
        }

        public static string ModelingWizard_Summary_WmiFiltersForUsers_AllLinkedTrue
        {
            get { return Strings.Raw.ModelingWizard_Summary_WmiFiltersForUsers_AllLinkedTrue; }
        }

        public static string ModelingWizard_Summary_WorkerGroups
        {
            get { return Strings.Raw.ModelingWizard_Summary_WorkerGroups; }
        }

        public static string ModelingWizard_Summary_Yes
        {
            get { return Strings.Raw.ModelingWizard_Summary_Yes; }
        }

        public static string ModelingWizard_Title
        {
            get { return Strings.Raw.ModelingWizard_Title; }
        }

        public static string Policies_DefaultPolicyName(int count)
        {
            return Format(Strings.Raw.Policies_DefaultPolicyName, new object[] { count });
        }

        public static string ModelingWizard_Summary_SelectionColumn
        {
            get { return Strings.Raw.ModelingWizard_Summary_SelectionColumn; }
        }

        public static string ModelingWizard_Summary_SettingsColumn
        {
            get { return Strings.Raw.ModelingWizard_Summary_SettingsColumn; }
        }

        public static string Main_True
        {
            get { return Strings.Raw.Main_True; }
        }

        public static string Main_False
        {
            get { return Strings.Raw.Main_False; }
        }

        public static string FilterElementEditor_ModeLabel
        {
            get { return Strings.Raw.FilterElementEditor_ModeLabel; }
        }

        public static string ModelingWizard_AccessDenied
        {
            get { return Strings.Raw.ModelingWizard_AccessDenied; }
        }

        public static string ModelingWizard_MessageBoxError_Caption
        {
            get { return Strings.Raw.ModelingWizard_MessageBoxError_Caption; }
        }

        public static string ModelingWizard_CloseButton
        {
            get { return Strings.Raw.ModelingWizard_CloseButton; }
        }

        public static string ModelingWizard_RunButton
        {
            get { return Strings.Raw.ModelingWizard_RunButton; }
        }

        public static string ModelingWizard_DomainControllerSelection_NameColumn
        {
            get { return Strings.Raw.ModelingWizard_DomainControllerSelection_NameColumn; }
        }

        public static string ModelingWizard_DomainControllerSelection_SiteColumn
        {
            get { return Strings.Raw.ModelingWizard_DomainControllerSelection_SiteColumn; }
        }

        public static string ModelingWizard_UserAndComputerSelection_ComputerInformationGroupHeader
        {
            get { return Strings.Raw.ModelingWizard_UserAndComputerSelection_ComputerInformationGroupHeader; }
        }

        public static string ModelingWizard_UserAndComputerSelection_UserInformationGroupHeader
        {
            get { return Strings.Raw.ModelingWizard_UserAndComputerSelection_UserInformationGroupHeader; }
        }

        public static string FontFamilyName
        {
            get { return Strings.Raw.FontFamilyName; }
        }

        public static string ModelingTagsSelector_Title
        {
            get { return Strings.Raw.ModelingTagsSelector_Title; }
        }

        public static string ModelingWizard_ChooseDesktopTagsButton
        {
            get { return Strings.Raw.ModelingWizard_ChooseDesktopTagsButton; }
        }

        public static string PolicyDetails_ProductSelector_All
        {
            get { return Strings.Raw.PolicyDetails_ProductSelector_All; }
        }

        public static string PolicyDetails_ProductSelector_None
        {
            get { return Strings.Raw.PolicyDetails_ProductSelector_None; }
        }

        public static string PolicyDetails_ProductSelector_Multiple
        {
            get { return Strings.Raw.PolicyDetails_ProductSelector_Multiple; }
        }

        public static string ADScopeNode_DisplayName
        {
            get { return Strings.Raw.ADScopeNode_DisplayName; }
        }

        public static string PolicyDetails_ProductSelector_SingleProductAllVersions(string product)
        {
            return Format(Strings.Raw.PolicyDetails_ProductSelector_SingleProductAllVersions, new object[] { product });
        }

        public static string PolicyDetails_ProductSelector_SingleProductMultipleVersions(string product)
        {
            return Format(Strings.Raw.PolicyDetails_ProductSelector_SingleProductMultipleVersions, new object[] { product });
        }

        public static string PolicyDetails_ProductSelector_SingleProductSingleVersion(string product, string version)
        {
            return Format(Strings.Raw.PolicyDetails_ProductSelector_SingleProductSingleVersion, new object[] { product, version });
        }

        public static string PolicyDetails_ProductSelector_FiltersLabel
        {
            get { return Strings.Raw.PolicyDetails_ProductSelector_FiltersLabel; }
        }

        public static string PolicyDetails_ProductSelector_SettingsLabel
        {
            get { return Strings.Raw.PolicyDetails_ProductSelector_SettingsLabel; }
        }

        public static string DesktopModelingTagsSelector_TagsLabel
        {
            get { return Strings.Raw.DesktopModelingTagsSelector_TagsLabel; }
        }

        public static string PolicyEditor_FiltersPropertySheetPageTitle
        {
            get { return Strings.Raw.PolicyEditor_FiltersPropertySheetPageTitle; }
        }

        public static string ModelingWizard_Controller
        {
            get { return Strings.Raw.ModelingWizard_Controller; }
        }

        public static string PolicyEditor_IdentityPropertySheetPageTitle
        {
            get { return Strings.Raw.PolicyEditor_IdentityPropertySheetPageTitle; }
        }

        public static string ModelingWizard_ControllerInformation
        {
            get { return Strings.Raw.ModelingWizard_ControllerInformation; }
        }

        public static string PolicyEditor_SettingsPropertySheetPageTitle
        {
            get { return Strings.Raw.PolicyEditor_SettingsPropertySheetPageTitle; }
        }

        public static string PolicyEditor_UpdateFailureDescription(string failureMessage)
        {
            return Format(Strings.Raw.PolicyEditor_UpdateFailureDescription, new object[] { failureMessage });
        }

        public static string PolicyEditor_UpdateProgressMessage
        {
            get { return Strings.Raw.PolicyEditor_UpdateProgressMessage; }
        }

        public static string PolicyEditor_FatalError
        {
            get { return Strings.Raw.PolicyEditor_FatalError; }
        }

        public static string PolicyEditor_UpdateProgressTitle
        {
            get { return Strings.Raw.PolicyEditor_UpdateProgressTitle; }
        }

        public static string ModelingResults_ComputerPoliciesHeader
        {
            get { return Strings.Raw.ModelingResults_ComputerPoliciesHeader; }
        }

        public static string ModelingResults_UserPoliciesHeader
        {
            get { return Strings.Raw.ModelingResults_UserPoliciesHeader; }
        }

        public static string ModelingWizard_WelcomePageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_WelcomePageInstructionText; }
        }

        public static string ModelingWizard_ResultsPageInstructionText
        {
            get { return Strings.Raw.ModelingWizard_ResultsPageInstructionText; }
        }

        public static string ModelingWizard_AdvancedSimulationOptionsPageTitle
        {
            get { return Strings.Raw.ModelingWizard_AdvancedSimulationOptionsPageTitle; }
        }

        public static string ModelingWizard_AlternateActiveDirectoryPathsPageTitle
        {
            get { return Strings.Raw.ModelingWizard_AlternateActiveDirectoryPathsPageTitle; }
        }

        public static string ModelingWizard_DomainControllerSelectionPageTitle
        {
            get { return Strings.Raw.ModelingWizard_DomainControllerSelectionPageTitle; }
        }

        public static string ModelingWizard_FilterEvidenceSelectionsPageTitle
        {
            get { return Strings.Raw.ModelingWizard_FilterEvidenceSelectionsPageTitle; }
        }

        public static string ModelingWizard_ResultsPageTitle
        {
            get { return Strings.Raw.ModelingWizard_ResultsPageTitle; }
        }

        public static string ModelingWizard_SummaryPageTitle
        {
            get { return Strings.Raw.ModelingWizard_SummaryPageTitle; }
        }

        public static string ModelingWizard_UserAndComputerSelectionPageTitle
        {
            get { return Strings.Raw.ModelingWizard_UserAndComputerSelectionPageTitle; }
        }

        public static string ModelingWizard_WelcomePageTitle
        {
            get { return Strings.Raw.ModelingWizard_WelcomePageTitle; }
        }

        public static string ModelingWizard_GpmcRsopWarning
        {
            get { return Strings.Raw.ModelingWizard_GpmcRsopWarning; }
        }

        public static string DesktopKindPrivate
        {
            get { return Strings.Raw.DesktopKindPrivate; }
        }

        public static string DesktopKindPrivateApp
        {
            get { return Strings.Raw.DesktopKindPrivateApp; }
        }

        public static string DesktopKindShared
        {
            get { return Strings.Raw.DesktopKindShared; }
        }

        public static string DesktopKindSharedApp
        {
            get { return Strings.Raw.DesktopKindSharedApp; }
        }

        public static string ModelingWizard_NonAdminRsopWarning
        {
            get { return Strings.Raw.ModelingWizard_NonAdminRsopWarning; }
        }

        public static string TemplatesList_Header
        {
            get { return Strings.Raw.TemplatesList_Header; }
        }

        public static string TemplatesList_TypeColumn
        {
            get { return Strings.Raw.TemplatesList_TypeColumn; }
        }

        public static string Templates_NewPolicyButton
        {
            get { return Strings.Raw.Templates_NewPolicyButton; }
        }

        public static string Templates_NewTemplateButton
        {
            get { return Strings.Raw.Templates_NewTemplateButton; }
        }

        public static string Templates_ActionsMenu
        {
            get { return Strings.Raw.Templates_ActionsMenu; }
        }

        public static string Templates_ImportButton
        {
            get { return Strings.Raw.Templates_ImportButton; }
        }

        public static string Templates_ExportButton
        {
            get { return Strings.Raw.Templates_ExportButton; }
        }

        public static string Templates_PrerequisitesTabItem
        {
            get { return Strings.Raw.Templates_PrerequisitesTabItem; }
        }

        public static string Templates_PropertiesTabItem
        {
            get { return Strings.Raw.Templates_PropertiesTabItem; }
        }

        public static string Templates_SettingsListConfiguredSettingsColumn
        {
            get { return Strings.Raw.Templates_SettingsListConfiguredSettingsColumn; }
        }

        public static string Templates_SettingsListValueColumn
        {
            get { return Strings.Raw.Templates_SettingsListValueColumn; }
        }

        public static string Templates_SourceFactory
        {
            get { return Strings.Raw.Templates_SourceFactory; }
        }

        public static string Templates_SourceUser
        {
            get { return Strings.Raw.Templates_SourceUser; }
        }

        public static string TemplatesCompare_Header
        {
            get { return Strings.Raw.TemplatesCompare_Header; }
        }

        public static string Templates_UserType
        {
            get { return Strings.Raw.Templates_UserType; }
        }

        public static string Templates_ComputerType
        {
            get { return Strings.Raw.Templates_ComputerType; }
        }

        public static string TemplateDetails_SettingsTabItem(int count)
        {
            return Format(Strings.Raw.TemplateDetails_SettingsTabItem, new object[] { count });
        }

        public static string Templates_DeleteTemplateCaption
        {
            get { return Strings.Raw.Templates_DeleteTemplateCaption; }
        }

        public static string Templates_ExportDialogFilter
        {
            get { return Strings.Raw.Templates_ExportDialogFilter; }
        }

        public static string Templates_ExportDialogTitle
        {
            get { return Strings.Raw.Templates_ExportDialogTitle; }
        }

        public static string Templates_ImportDialogTitle
        {
            get { return Strings.Raw.Templates_ImportDialogTitle; }
        }

        public static string Templates_ImportFailureDescription
        {
            get { return Strings.Raw.Templates_ImportFailureDescription; }
        }

        public static string PolicyEditor_EnableCheckBoxRestartRequired
        {
            get { return Strings.Raw.PolicyEditor_EnableCheckBoxRestartRequired; }
        }

        public static string PolicyEditor_CreateTemplatePageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_CreateTemplatePageInstructionText; }
        }

        public static string PolicyEditor_TemplateIdentityPageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_TemplateIdentityPageInstructionText; }
        }

        public static string PolicyEditor_TemplateSummaryPageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_TemplateSummaryPageInstructionText; }
        }

        public static string PolicyEditor_CreateTemplateDescription
        {
            get { return Strings.Raw.PolicyEditor_CreateTemplateDescription; }
        }

        public static string PolicyEditor_CreateTemplateFailureDescription
        {
            get { return Strings.Raw.PolicyEditor_CreateTemplateFailureDescription; }
        }

        public static string PolicyEditor_EditTemplateHeader
        {
            get { return Strings.Raw.PolicyEditor_EditTemplateHeader; }
        }

        public static string PolicyEditor_EditTemplateTitle
        {
            get { return Strings.Raw.PolicyEditor_EditTemplateTitle; }
        }

        public static string PolicyEditor_NewTemplateHeader
        {
            get { return Strings.Raw.PolicyEditor_NewTemplateHeader; }
        }

        public static string PolicyEditor_NewTemplateTitle
        {
            get { return Strings.Raw.PolicyEditor_NewTemplateTitle; }
        }

        public static string PolicyEditor_TemplateCustomizationPageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_TemplateCustomizationPageInstructionText; }
        }

        public static string PolicyEditor_TemplateFailurePageInstructionText
        {
            get { return Strings.Raw.PolicyEditor_TemplateFailurePageInstructionText; }
        }

        public static string PolicyEditor_UpdateTemplateFailureDescription(string failureMessage)
        {
            return Format(Strings.Raw.PolicyEditor_UpdateTemplateFailureDescription, new object[] { failureMessage });
        }

        public static string PolicyEditor_UpdateTemplateProgressMessage
        {
            get { return Strings.Raw.PolicyEditor_UpdateTemplateProgressMessage; }
        }

        public static string PolicyEditor_UpdateTemplateProgressTitle
        {
            get { return Strings.Raw.PolicyEditor_UpdateTemplateProgressTitle; }
        }

        public static string PolicyEditor_FilterSummaryItemTextFormat(string name, int count)
        {
            return Format(Strings.Raw.PolicyEditor_FilterSummaryItemTextFormat, new object[] { name, count });
        }

        public static string PolicyEditor_FilterSummaryTextNone
        {
            get { return Strings.Raw.PolicyEditor_FilterSummaryTextNone; }
        }

        public static string Policies_DefaultTemplateName(int count)
        {
            return Format(Strings.Raw.Policies_DefaultTemplateName, new object[] { count });
        }

        public static string PolicyEditor_NewPolicyBasedOnLabel
        {
            get { return Strings.Raw.PolicyEditor_NewPolicyBasedOnLabel; }
        }

        public static string PolicyEditor_NewTemplateBaseOnLabel
        {
            get { return Strings.Raw.PolicyEditor_NewTemplateBaseOnLabel; }
        }

        public static string PolicyEditor_Summary_BaseTemplateNameLabel
        {
            get { return Strings.Raw.PolicyEditor_Summary_BaseTemplateNameLabel; }
        }

        public static string PolicyEditor_Summary_ConfiguredFiltersLabel
        {
            get { return Strings.Raw.PolicyEditor_Summary_ConfiguredFiltersLabel; }
        }

        public static string PolicyEditor_Summary_ConfiguredSettingsLabel
        {
            get { return Strings.Raw.PolicyEditor_Summary_ConfiguredSettingsLabel; }
        }

        public static string PolicyEditor_Summary_PolicyDescriptionLabel
        {
            get { return Strings.Raw.PolicyEditor_Summary_PolicyDescriptionLabel; }
        }

        public static string PolicyEditor_TemplateCustomizationDisabledRadioButton
        {
            get { return Strings.Raw.PolicyEditor_TemplateCustomizationDisabledRadioButton; }
        }

        public static string PolicyEditor_TemplateCustomizationEnabledRadioButton
        {
            get { return Strings.Raw.PolicyEditor_TemplateCustomizationEnabledRadioButton; }
        }

        public static string PolicyEditor_TemplateDescriptionLabel
        {
            get { return Strings.Raw.PolicyEditor_TemplateDescriptionLabel; }
        }

        public static string PolicyEditor_TemplateNameLabel
        {
            get { return Strings.Raw.PolicyEditor_TemplateNameLabel; }
        }

        public static string Templates_SettingsListDefaultValueColumn
        {
            get { return Strings.Raw.Templates_SettingsListDefaultValueColumn; }
        }

        public static string Policies_SaveAsTemplateButton
        {
            get { return Strings.Raw.Policies_SaveAsTemplateButton; }
        }

        public static string Templates_ImportCollisionMessage(string name)
        {
            return Format(Strings.Raw.Templates_ImportCollisionMessage, new object[] { name });
        }

        public static string Templates_ImportOtherPhaseGPEditMessage
        {
            get { return Strings.Raw.Templates_ImportOtherPhaseGPEditMessage; }
        }

        public static string Policies_SaveAsTemplateDialogTitle
        {
            get { return Strings.Raw.Policies_SaveAsTemplateDialogTitle; }
        }

        public static string Policies_SaveAsTemplateSaveButton
        {
            get { return Strings.Raw.Policies_SaveAsTemplateSaveButton; }
        }

        public static string Policies_SaveAsTemplateDescLabel
        {
            get { return Strings.Raw.Policies_SaveAsTemplateDescLabel; }
        }

        public static string Policies_SaveAsTemplateNameLabel
        {
            get { return Strings.Raw.Policies_SaveAsTemplateNameLabel; }
        }

        public static string Policies_SaveAsTemplateHeaderText
        {
            get { return Strings.Raw.Policies_SaveAsTemplateHeaderText; }
        }

        public static string TemplatesCompare_CompareTemplatesDialogButton
        {
            get { return Strings.Raw.TemplatesCompare_CompareTemplatesDialogButton; }
        }

        public static string TemplatesCompare_CompareTemplatesDialogDefaultsCheckbox
        {
            get { return Strings.Raw.TemplatesCompare_CompareTemplatesDialogDefaultsCheckbox; }
        }

        public static string TemplatesCompare_CompareTemplatesDialogHeader
        {
            get { return Strings.Raw.TemplatesCompare_CompareTemplatesDialogHeader; }
        }

        public static string TemplatesCompare_CompareTemplatesDialogPoliciesLabel
        {
            get { return Strings.Raw.TemplatesCompare_CompareTemplatesDialogPoliciesLabel; }
        }

        public static string TemplatesCompare_CompareTemplatesDialogTemplatesLabel
        {
            get { return Strings.Raw.TemplatesCompare_CompareTemplatesDialogTemplatesLabel; }
        }

        public static string TemplatesCompare_CompareTemplatesDialogTitle
        {
            get { return Strings.Raw.TemplatesCompare_CompareTemplatesDialogTitle; }
        }

        public static string TemplatesCompare_CompareTemplatesDialogError
        {
            get { return Strings.Raw.TemplatesCompare_CompareTemplatesDialogError; }
        }

        public static string Templates_CompareViewButtonTooltip
        {
            get { return Strings.Raw.Templates_CompareViewButtonTooltip; }
        }

        public static string Templates_ListViewButtonTooltip
        {
            get { return Strings.Raw.Templates_ListViewButtonTooltip; }
        }

        public static string TemplateDetails_FiltersTabItem(int count)
        {
            return Format(Strings.Raw.TemplateDetails_FiltersTabItem, new object[] { count });
        }

        public static string ADScopeView_PoliciesHeaderText
        {
            get { return Strings.Raw.ADScopeView_PoliciesHeaderText; }
        }

        public static string ADScopeView_TemplatesHeaderText
        {
            get { return Strings.Raw.ADScopeView_TemplatesHeaderText; }
        }

        public static string TemplatesCompare_DefaultsColumnHeaderText
        {
            get { return Strings.Raw.TemplatesCompare_DefaultsColumnHeaderText; }
        }

        public static string TemplatesPropTab_DescLabel
        {
            get { return Strings.Raw.TemplatesPropTab_DescLabel; }
        }

        public static string TemplatesPropTab_ModifiedByLabel
        {
            get { return Strings.Raw.TemplatesPropTab_ModifiedByLabel; }
        }

        public static string TemplatesPropTab_ModifiedOnLabel
        {
            get { return Strings.Raw.TemplatesPropTab_ModifiedOnLabel; }
        }

        public static string TemplatesPropTab_SourceLabel
        {
            get { return Strings.Raw.TemplatesPropTab_SourceLabel; }
        }

        public static string PolicyDetails_LiveWarning
        {
            get { return Strings.Raw.PolicyDetails_LiveWarning; }
        }

        public static string TemplatesCompare_ComputerPhase
        {
            get { return Strings.Raw.TemplatesCompare_ComputerPhase; }
        }

        public static string TemplatesCompare_UserPhase
        {
            get { return Strings.Raw.TemplatesCompare_UserPhase; }
        }

        public static string TemplatesCompare_CompareTemplatesDialogItemText(string name, string phase)
        {
            return Format(Strings.Raw.TemplatesCompare_CompareTemplatesDialogItemText, new object[] { name, phase });
        }

        public static string PolicyEditor_RemainingSteps1_Template
        {
            get { return Strings.Raw.PolicyEditor_RemainingSteps1_Template; }
        }

        public static string ModelingWizard_AccessGatewayUseLabel
        {
            get { return Strings.Raw.ModelingWizard_AccessGatewayUseLabel; }
        }

        public static string ModelingWizard_BranchRepeaterCheckBoxName
        {
            get { return Strings.Raw.ModelingWizard_BranchRepeaterCheckBoxName; }
        }

        public static string ModelingWizard_BranchRepeaterLabel
        {
            get { return Strings.Raw.ModelingWizard_BranchRepeaterLabel; }
        }

        public static string ModelingWizard_Summary_UseBranchRepeater
        {
            get { return Strings.Raw.ModelingWizard_Summary_UseBranchRepeater; }
        }

        public static string Templates_ImportCollisionInternalNameMessage(string name)
        {
            return Format(Strings.Raw.Templates_ImportCollisionInternalNameMessage, new object[] { name });
        }

        public static string Templates_ImportCollisionReadOnlyMessage(string name)
        {
            return Format(Strings.Raw.Templates_ImportCollisionReadOnlyMessage, new object[] { name });
        }

        public static string TemplatesCompare_AddRemoveColumnsMenuItem
        {
            get { return Strings.Raw.TemplatesCompare_AddRemoveColumnsMenuItem; }
        }

        public static string TemplatesCompare_CompareTemplatesDialogListLabel
        {
            get { return Strings.Raw.TemplatesCompare_CompareTemplatesDialogListLabel; }
        }

        public static string TemplatesCompare_CompareTemplatesDialogPoliciesGroup(int count)
        {
            return Format(Strings.Raw.TemplatesCompare_CompareTemplatesDialogPoliciesGroup, new object[] { count });
        }

        public static string TemplatesCompare_CompareTemplatesDialogTemplatesGroup(int count)
        {
            return Format(Strings.Raw.TemplatesCompare_CompareTemplatesDialogTemplatesGroup, new object[] { count });
        }

        public static string TemplatesCompare_ShowAllSettingsMenuItem
        {
            get { return Strings.Raw.TemplatesCompare_ShowAllSettingsMenuItem; }
        }

        public static string PolicyEditor_Summary_PolicyNameLabel
        {
            get { return Strings.Raw.PolicyEditor_Summary_PolicyNameLabel; }
        }

        public static string PolicyEditor_Summary_SummaryHeading
        {
            get { return Strings.Raw.PolicyEditor_Summary_SummaryHeading; }
        }

        public static string ModelingWizard_ChooseComputerContainerCaption
        {
            get { return Strings.Raw.ModelingWizard_ChooseComputerContainerCaption; }
        }

        public static string ModelingWizard_ChooseComputerContainerTitle
        {
            get { return Strings.Raw.ModelingWizard_ChooseComputerContainerTitle; }
        }

        public static string ModelingWizard_ChooseUserContainerCaption
        {
            get { return Strings.Raw.ModelingWizard_ChooseUserContainerCaption; }
        }

        public static string ModelingWizard_ChooseUserContainerTitle
        {
            get { return Strings.Raw.ModelingWizard_ChooseUserContainerTitle; }
        }

        public static string Templates_CompareViewCommandString
        {
            get { return Strings.Raw.Templates_CompareViewCommandString; }
        }

        public static string Templates_ListViewCommandString
        {
            get { return Strings.Raw.Templates_ListViewCommandString; }
        }

        public static string TemplatesCompare_ShowCommonSettingsCommandString
        {
            get { return Strings.Raw.TemplatesCompare_ShowCommonSettingsCommandString; }
        }

        public static string TopNode_MachinesTab
        {
            get { return Strings.Raw.TopNode_MachinesTab; }
        }

        public static string TopNode_ModelingTab
        {
            get { return Strings.Raw.TopNode_ModelingTab; }
        }

        public static string TopNode_TemplatesTab
        {
            get { return Strings.Raw.TopNode_TemplatesTab; }
        }

        public static string TopNode_UsersTab
        {
            get { return Strings.Raw.TopNode_UsersTab; }
        }

        public static string PolicyDetails_SettingCategoriesCheckbox
        {
            get { return Strings.Raw.PolicyDetails_SettingCategoriesCheckbox; }
        }

        public static string PolicyDetails_SettingDefaultLabel
        {
            get { return Strings.Raw.PolicyDetails_SettingDefaultLabel; }
        }

        public static string PolicyDetails_SettingDefaultsCheckbox
        {
            get { return Strings.Raw.PolicyDetails_SettingDefaultsCheckbox; }
        }

        public static string PolicyDetails_SettingShowCheckboxesLabel
        {
            get { return Strings.Raw.PolicyDetails_SettingShowCheckboxesLabel; }
        }

        public static string PolicyEditor_PageTitleCreate
        {
            get { return Strings.Raw.PolicyEditor_PageTitleCreate; }
        }

        public static string PolicyEditor_PageTitleCustomization
        {
            get { return Strings.Raw.PolicyEditor_PageTitleCustomization; }
        }

        public static string PolicyEditor_PageTitleFailure
        {
            get { return Strings.Raw.PolicyEditor_PageTitleFailure; }
        }

        public static string PolicyEditor_PageTitleFilters
        {
            get { return Strings.Raw.PolicyEditor_PageTitleFilters; }
        }

        public static string PolicyEditor_PageTitleIdentity
        {
            get { return Strings.Raw.PolicyEditor_PageTitleIdentity; }
        }

        public static string PolicyEditor_PageTitleSettings
        {
            get { return Strings.Raw.PolicyEditor_PageTitleSettings; }
        }

        public static string PolicyEditor_PageTitleSummary
        {
            get { return Strings.Raw.PolicyEditor_PageTitleSummary; }
        }

        public static string TopNode_CompareTab
        {
            get { return Strings.Raw.TopNode_CompareTab; }
        }

        public static string ModelingPopup_Title(string name)
        {
            return Format(Strings.Raw.ModelingPopup_Title, new object[] { name });
        }

        public static string StudioModeling_TimeAgo_DenominationDay(int days)
        {
            return Format(Strings.Raw.StudioModeling_TimeAgo_DenominationDay, new object[] { days });
        }

        public static string StudioModeling_TimeAgo_DenominationDays(int days)
        {
            return Format(Strings.Raw.StudioModeling_TimeAgo_DenominationDays, new object[] { days });
        }

        public static string StudioModeling_TimeAgo_DenominationHour(int hours)
        {
            return Format(Strings.Raw.StudioModeling_TimeAgo_DenominationHour, new object[] { hours });
        }

        public static string StudioModeling_TimeAgo_DenominationHours(int hours)
        {
            return Format(Strings.Raw.StudioModeling_TimeAgo_DenominationHours, new object[] { hours });
        }

        public static string StudioModeling_TimeAgo_DenominationMinute(int minutes)
        {
            return Format(Strings.Raw.StudioModeling_TimeAgo_DenominationMinute, new object[] { minutes });
        }

        public static string StudioModeling_TimeAgo_DenominationMinutes(int minutes)
        {
            return Format(Strings.Raw.StudioModeling_TimeAgo_DenominationMinutes, new object[] { minutes });
        }

        public static string StudioModeling_ComputerColumn
        {
            get { return Strings.Raw.StudioModeling_ComputerColumn; }
        }

        public static string StudioModeling_LaunchWizardCommandString
        {
            get { return Strings.Raw.StudioModeling_LaunchWizardCommandString; }
        }

        public static string StudioModeling_ViewReportCommandString
        {
            get { return Strings.Raw.StudioModeling_ViewReportCommandString; }
        }

        public static string Templates_SettingsListPhaseColumn
        {
            get { return Strings.Raw.Templates_SettingsListPhaseColumn; }
        }

        /// <summary>
        /// Provides the unformatted strings as stored in the resources
        /// </summary>
        [DebuggerNonUserCode]
        [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
        public class Raw
        {
            private Raw()
            {
            }

            public static string FilterEditor_AddFilterElementButton
            {
                get { return Strings.ResourceManager.GetString("FilterEditor_AddFilterElementButton", Strings.Culture); }
            }

            public static string FilterEditor_EditFilterElementButton
            {
                get { return Strings.ResourceManager.GetString("FilterEditor_EditFilterElementButton", Strings.Culture); }
            }

            public static string FilterEditor_EditHeader
            {
                get { return Strings.ResourceManager.GetString("FilterEditor_EditHeader", Strings.Culture); }
            }

            public static string FilterEditor_EditTitle
            {
                get { return Strings.ResourceManager.GetString("FilterEditor_EditTitle", Strings.Culture); }
            }

            public static string FilterEditor_FilterElementDisabled
            {
                get { return Strings.ResourceManager.GetString("FilterEditor_FilterElementDisabled", Strings.Culture); }
            }

            public static string FilterEditor_FilterElementEnabled
            {
                get { return Strings.ResourceManager.GetString("FilterEditor_FilterElementEnabled", Strings.Culture); }
            }

            public static string FilterEditor_FilterElementsLabel
            {
                get { return Strings.ResourceManager.GetString("FilterEditor_FilterElementsLabel", Strings.Culture); }
            }

            public static string FilterEditor_NewHeader
            {
                get { return Strings.ResourceManager.GetString("FilterEditor_NewHeader", Strings.Culture); }
            }

            public static string FilterEditor_NewTitle
            {
                get { return Strings.ResourceManager.GetString("FilterEditor_NewTitle", Strings.Culture); }
            }

            public static string FilterEditor_RemoveFilterElementButton
            {
                get { return Strings.ResourceManager.GetString("FilterEditor_RemoveFilterElementButton", Strings.Culture); }
            }

            public static string FilterElementEditor_Allow
            {
                get { return Strings.ResourceManager.GetString("FilterElementEditor_Allow", Strings.Culture); }
            }

            public static string FilterElementEditor_CommentLabel
            {
                get { return Strings.ResourceManager.GetString("FilterElementEditor_CommentLabel", Strings.Culture); }
            }

            public static string FilterElementEditor_Deny
            {
                get { return Strings.ResourceManager.GetString("FilterElementEditor_Deny", Strings.Culture); }
            }

            public static string FilterElementEditor_EditHeader
            {
                get { return Strings.ResourceManager.GetString("FilterElementEditor_EditHeader", Strings.Culture); }
            }

            public static string FilterElementEditor_EditTitle
            {
                get { return Strings.ResourceManager.GetString("FilterElementEditor_EditTitle", Strings.Culture); }
            }

            public static string FilterElementEditor_EnableCheckBox
            {
                get { return Strings.ResourceManager.GetString("FilterElementEditor_EnableCheckBox", Strings.Culture); }
            }

            public static string FilterElementEditor_NewHeader
            {
                get { return Strings.ResourceManager.GetString("FilterElementEditor_NewHeader", Strings.Culture); }
            }

            public static string FilterElementEditor_NewTitle
            {
                get { return Strings.ResourceManager.GetString("FilterElementEditor_NewTitle", Strings.Culture); }
            }

            public static string GpmcModeling_ComputerColumn
            {
                get { return Strings.ResourceManager.GetString("GpmcModeling_ComputerColumn", Strings.Culture); }
            }

            public static string GpmcModeling_LastRefreshTimeColumn
            {
                get { return Strings.ResourceManager.GetString("GpmcModeling_LastRefreshTimeColumn", Strings.Culture); }
            }

            public static string GpmcModeling_NameColumn
            {
                get { return Strings.ResourceManager.GetString("GpmcModeling_NameColumn", Strings.Culture); }
            }

            public static string GpmcModeling_UserColumn
            {
                get { return Strings.ResourceManager.GetString("GpmcModeling_UserColumn", Strings.Culture); }
            }

            public static string GpmcQueryResultScopeNode_DeleteNodeCaption
            {
                get { return Strings.ResourceManager.GetString("GpmcQueryResultScopeNode_DeleteNodeCaption", Strings.Culture); }
            }

            public static string GpmcQueryResultScopeNode_DeleteNodeText
            {
                get { return Strings.ResourceManager.GetString("GpmcQueryResultScopeNode_DeleteNodeText", Strings.Culture); }
            }

            public static string GpmcScopeNode_DisplayName
            {
                get { return Strings.ResourceManager.GetString("GpmcScopeNode_DisplayName", Strings.Culture); }
            }

            public static string GpmcScopeNode_ModelingWizardActionDescription
            {
                get { return Strings.ResourceManager.GetString("GpmcScopeNode_ModelingWizardActionDescription", Strings.Culture); }
            }

            public static string GpmcScopeNode_ModelingWizardActionDisplayName
            {
                get { return Strings.ResourceManager.GetString("GpmcScopeNode_ModelingWizardActionDisplayName", Strings.Culture); }
            }

            public static string Main_CancelButton
            {
                get { return Strings.ResourceManager.GetString("Main_CancelButton", Strings.Culture); }
            }

            public static string Main_MessageBoxCaption
            {
                get { return Strings.ResourceManager.GetString("Main_MessageBoxCaption", Strings.Culture); }
            }

            public static string Main_OKButton
            {
                get { return Strings.ResourceManager.GetString("Main_OKButton", Strings.Culture); }
            }

            public static string Main_TaskProcessorMessage
            {
                get { return Strings.ResourceManager.GetString("Main_TaskProcessorMessage", Strings.Culture); }
            }

            public static string Main_TaskProcessorTitle
            {
                get { return Strings.ResourceManager.GetString("Main_TaskProcessorTitle", Strings.Culture); }
            }

            public static string Policies_ComputerPoliciesHeader
            {
                get { return Strings.ResourceManager.GetString("Policies_ComputerPoliciesHeader", Strings.Culture); }
            }

            public static string Policies_ComputerPoliciesSearchHint
            {
                get { return Strings.ResourceManager.GetString("Policies_ComputerPoliciesSearchHint", Strings.Culture); }
            }

            public static string Policies_DecreasePriorityButton
            {
                get { return Strings.ResourceManager.GetString("Policies_DecreasePriorityButton", Strings.Culture); }
            }

            public static string Policies_DeleteButton
            {
                get { return Strings.ResourceManager.GetString("Policies_DeleteButton", Strings.Culture); }
            }

            public static string Policies_DeletePolicyCaption
            {
                get { return Strings.ResourceManager.GetString("Policies_DeletePolicyCaption", Strings.Culture); }
            }

            public static string Policies_DeletePolicyText
            {
                get { return Strings.ResourceManager.GetString("Policies_DeletePolicyText", Strings.Culture); }
            }

            public static string Policies_DescriptionColumn
            {
                get { return Strings.ResourceManager.GetString("Policies_DescriptionColumn", Strings.Culture); }
            }

            public static string Policies_DisableButton
            {
                get { return Strings.ResourceManager.GetString("Policies_DisableButton", Strings.Culture); }
            }

            public static string Policies_EditButton
            {
                get { return Strings.ResourceManager.GetString("Policies_EditButton", Strings.Culture); }
            }

            public static string Policies_EnableButton
            {
                get { return Strings.ResourceManager.GetString("Policies_EnableButton", Strings.Culture); }
            }

            public static string Policies_EnabledColumn
            {
                get { return Strings.ResourceManager.GetString("Policies_EnabledColumn", Strings.Culture); }
            }

            public static string Policies_IncreasePriorityButton
            {
                get { return Strings.ResourceManager.GetString("Policies_IncreasePriorityButton", Strings.Culture); }
            }

            public static string Policies_NameColumn
            {
                get { return Strings.ResourceManager.GetString("Policies_NameColumn", Strings.Culture); }
            }

            public static string Policies_NewButton
            {
                get { return Strings.ResourceManager.GetString("Policies_NewButton", Strings.Culture); }
            }

            public static string Policies_PoliciesHeader
            {
                get { return Strings.ResourceManager.GetString("Policies_PoliciesHeader", Strings.Culture); }
            }

            public static string Policies_PoliciesLabel
            {
                get { return Strings.ResourceManager.GetString("Policies_PoliciesLabel", Strings.Culture); }
            }

            public static string Policies_PoliciesSearchHint
            {
                get { return Strings.ResourceManager.GetString("Policies_PoliciesSearchHint", Strings.Culture); }
            }

            public static string Policies_PriorityColumn
            {
                get { return Strings.ResourceManager.GetString("Policies_PriorityColumn", Strings.Culture); }
            }

            public static string Policies_UserPoliciesHeader
            {
                get { return Strings.ResourceManager.GetString("Policies_UserPoliciesHeader", Strings.Culture); }
            }

            public static string Policies_UserPoliciesSearchHint
            {
                get { return Strings.ResourceManager.GetString("Policies_UserPoliciesSearchHint", Strings.Culture); }
            }

            public static string Policies_PolicyTemplateSearchHint
            {
                get { return Strings.ResourceManager.GetString("Policies_PolicyTemplateSearchHint", Strings.Culture); }
            }

            public static string PolicyDetails_ActiveFiltersCategory
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ActiveFiltersCategory", Strings.Culture); }
            }

            public static string PolicyDetails_ActiveFiltersLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ActiveFiltersLabel", Strings.Culture); }
            }

            public static string PolicyDetails_ActiveSettingsCategory
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ActiveSettingsCategory", Strings.Culture); }
            }

            public static string PolicyDetails_ActiveSettingsLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ActiveSettingsLabel", Strings.Culture); }
            }

            public static string PolicyDetails_AddFilterLink
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_AddFilterLink", Strings.Culture); }
            }

            public static string PolicyDetails_AddSettingLink
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_AddSettingLink", Strings.Culture); }
            }

            public static string PolicyDetails_AllFiltersCategory
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_AllFiltersCategory", Strings.Culture); }
            }

            public static string PolicyDetails_AllSettingsCategory
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_AllSettingsCategory", Strings.Culture); }
            }

            public static string PolicyDetails_EditFilterLink
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_EditFilterLink", Strings.Culture); }
            }

            public static string PolicyDetails_EditSettingLink
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_EditSettingLink", Strings.Culture); }
            }

            public static string PolicyDetails_FilterCategoriesLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_FilterCategoriesLabel", Strings.Culture); }
            }

            public static string PolicyDetails_FiltersLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_FiltersLabel", Strings.Culture); }
            }

            public static string PolicyDetails_FiltersTabItem
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_FiltersTabItem", Strings.Culture); }
            }

            public static string PolicyDetails_RemoveFilterCaption
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_RemoveFilterCaption", Strings.Culture); }
            }

            public static string PolicyDetails_RemoveFilterLink
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_RemoveFilterLink", Strings.Culture); }
            }

            public static string PolicyDetails_RemoveFilterText
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_RemoveFilterText", Strings.Culture); }
            }

            public static string PolicyDetails_RemoveSettingCaption
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_RemoveSettingCaption", Strings.Culture); }
            }

            public static string PolicyDetails_RemoveSettingLink
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_RemoveSettingLink", Strings.Culture); }
            }

            public static string PolicyDetails_RemoveSettingText
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_RemoveSettingText", Strings.Culture); }
            }

            public static string PolicyDetails_SearchHint
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_SearchHint", Strings.Culture); }
            }

            public static string PolicyDetails_SettingCategoriesLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_SettingCategoriesLabel", Strings.Culture); }
            }

            public static string PolicyDetails_SettingsLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_SettingsLabel", Strings.Culture); }
            }

            public static string PolicyDetails_SettingsTabItem
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_SettingsTabItem", Strings.Culture); }
            }

            public static string PolicyDetails_SummaryTabItem
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_SummaryTabItem", Strings.Culture); }
            }

            public static string PolicyDetails_UnfilteredPolicyFiltersNote
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_UnfilteredPolicyFiltersNote", Strings.Culture); }
            }

            public static string PolicyDetails_ZeroOrMultiplePoliciesSelected
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ZeroOrMultiplePoliciesSelected", Strings.Culture); }
            }

            public static string PolicyEditor_CreateDescription
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_CreateDescription", Strings.Culture); }
            }

            public static string PolicyEditor_CreatePageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_CreatePageInstructionText", Strings.Culture); }
            }

            public static string PolicyEditor_DescriptionLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_DescriptionLabel", Strings.Culture); }
            }

            public static string PolicyEditor_EditHeader
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_EditHeader", Strings.Culture); }
            }

            public static string PolicyEditor_EditTitle
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_EditTitle", Strings.Culture); }
            }

            public static string PolicyEditor_EnableCheckBox
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_EnableCheckBox", Strings.Culture); }
            }

            public static string PolicyEditor_EnableDescription
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_EnableDescription", Strings.Culture); }
            }

            public static string PolicyEditor_EnablePageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_EnablePageInstructionText", Strings.Culture); }
            }

            public static string PolicyEditor_ErrorLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_ErrorLabel", Strings.Culture); }
            }

            public static string PolicyEditor_CreateFailureDescription
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_CreateFailureDescription", Strings.Culture); }
            }

            public static string PolicyEditor_FailurePageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_FailurePageInstructionText", Strings.Culture); }
            }

            public static string PolicyEditor_FiltersPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_FiltersPageInstructionText", Strings.Culture); }
            }

            public static string PolicyEditor_IdentityPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_IdentityPageInstructionText", Strings.Culture); }
            }

            public static string PolicyEditor_NameLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_NameLabel", Strings.Culture); }
            }

            public static string PolicyEditor_NewHeader
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_NewHeader", Strings.Culture); }
            }

            public static string PolicyEditor_NewTitle
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_NewTitle", Strings.Culture); }
            }

            public static string PolicyEditor_RemainingSteps
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_RemainingSteps", Strings.Culture); }
            }

            public static string PolicyEditor_RemainingSteps1
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_RemainingSteps1", Strings.Culture); }
            }

            public static string PolicyEditor_RemainingSteps2
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_RemainingSteps2", Strings.Culture); }
            }

            public static string PolicyEditor_RemainingSteps3
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_RemainingSteps3", Strings.Culture); }
            }

            public static string PolicyEditor_RestartButton
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_RestartButton", Strings.Culture); }
            }

            public static string PolicyEditor_CreateButton
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_CreateButton", Strings.Culture); }
            }

            public static string PolicyEditor_SettingsPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_SettingsPageInstructionText", Strings.Culture); }
            }

            public static string SettingEditor_CommentTabItem
            {
                get { return Strings.ResourceManager.GetString("SettingEditor_CommentTabItem", Strings.Culture); }
            }

            public static string SettingEditor_EditTitle
            {
                get { return Strings.ResourceManager.GetString("SettingEditor_EditTitle", Strings.Culture); }
            }

            public static string SettingEditor_HelpTabItem
            {
                get { return Strings.ResourceManager.GetString("SettingEditor_HelpTabItem", Strings.Culture); }
            }

            public static string SettingEditor_NewTitle
            {
                get { return Strings.ResourceManager.GetString("SettingEditor_NewTitle", Strings.Culture); }
            }

            public static string SettingEditor_UseDefaultValueCheckBox
            {
                get { return Strings.ResourceManager.GetString("SettingEditor_UseDefaultValueCheckBox", Strings.Culture); }
            }

            public static string ModelingWizard_AdvancedSimulationOptionsPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_AdvancedSimulationOptionsPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_AlternateActiveDirectoryPathsPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_AlternateActiveDirectoryPathsPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_ComputerSecurityGroupsPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_ComputerSecurityGroupsPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_DomainControllerSelectionPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_DomainControllerSelectionPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_FilterEvidenceSelectionsPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_FilterEvidenceSelectionsPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_SummaryPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_SummaryPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_UserAndComputerSelectionPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_UserAndComputerSelectionPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_UserSecurityGroupsPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_UserSecurityGroupsPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_WmiFiltersForComputersPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_WmiFiltersForComputersPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_WmiFiltersForUsersPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_WmiFiltersForUsersPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0001
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0001", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0002
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0002", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0003
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0003", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0004
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0004", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0005
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0005", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0006
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0006", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0007
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0007", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0008
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0008", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0009
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0009", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0010
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0010", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0011
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0011", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0012
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0012", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0013
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0013", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0014
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0014", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0015
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0015", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0016
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0016", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0017
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0017", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0018
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0018", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0020
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0020", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0021
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0021", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0022
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0022", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0023
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0023", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0024
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0024", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0025
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0025", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0026
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0026", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0027
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0027", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0028
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0028", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0029
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0029", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0030
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0030", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0031
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0031", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0032
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0032", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0033
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0033", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0034
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0034", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0035
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0035", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0036
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0036", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0037
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0037", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0038
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0038", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0039
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0039", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0040
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0040", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0041
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0041", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0042
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0042", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0043
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0043", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0044
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0044", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0045
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0045", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0046
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0046", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0047
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0047", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0048
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0048", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0049
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0049", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0050
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0050", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0051
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0051", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0052
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0052", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0053
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0053", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0054
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0054", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0055
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0055", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0056
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0056", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0057
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0057", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0058
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0058", Strings.Culture); }
            }

            public static string ModelingWizard_SkipToFinalPageLabel
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_SkipToFinalPageLabel", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0060
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0060", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0061
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0061", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0062
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0062", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0063
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0063", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0064
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0064", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0065
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0065", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0066
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0066", Strings.Culture); }
            }

            public static string ModelingWizard_AccessGatewayGroupBoxHeader
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_AccessGatewayGroupBoxHeader", Strings.Culture); }
            }

            public static string ModelingWizard_AccessGatewayCheckBoxName
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_AccessGatewayCheckBoxName", Strings.Culture); }
            }

            public static string ModelingWizard_AccessGatewayFarmNameLabel
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_AccessGatewayFarmNameLabel", Strings.Culture); }
            }

            public static string ModelingWizard_AccessGatewayTagsLabel
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_AccessGatewayTagsLabel", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0071
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0071", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0072
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0072", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0074
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0074", Strings.Culture); }
            }

            public static string ModelingWizard_Xaml_0075
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Xaml_0075", Strings.Culture); }
            }

            public static string ModelingWizard_Site_None
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Site_None", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_AccessGatewayFarmName
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_AccessGatewayFarmName", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_AccessGatewayInUse
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_AccessGatewayInUse", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_AccessGatewayTags
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_AccessGatewayTags", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_ClientIPAddress
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_ClientIPAddress", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_ClientName
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_ClientName", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_ComputerContainer
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_ComputerContainer", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_ComputerLocation
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_ComputerLocation", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_ComputerName
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_ComputerName", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_DesktopGroup
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_DesktopGroup", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_DesktopKind
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_DesktopKind", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_DesktopTags
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_DesktopTags", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_LoopbackMode
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_LoopbackMode", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_LoopbackMode_Merge
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_LoopbackMode_Merge", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_LoopbackMode_None
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_LoopbackMode_None", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_LoopbackMode_Replace
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_LoopbackMode_Replace", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_No
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_No", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_NotSpecified
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_NotSpecified", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_SiteName
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_SiteName", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_SlowNetworkSimulation
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_SlowNetworkSimulation", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_UserContainer
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_UserContainer", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_UserLocation
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_UserLocation", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_UserName
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_UserName", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_UserSecurityGroups
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_UserSecurityGroups", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_WmiFiltersForUsers
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_WmiFiltersForUsers", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_WmiFiltersForUsers_AllLinkedTrue
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_WmiFiltersForUsers_AllLinkedTrue", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_WorkerGroups
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_WorkerGroups", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_Yes
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_Yes", Strings.Culture); }
            }

            public static string ModelingWizard_Title
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Title", Strings.Culture); }
            }

            public static string Policies_DefaultPolicyName
            {
                get { return Strings.ResourceManager.GetString("Policies_DefaultPolicyName", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_SelectionColumn
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_SelectionColumn", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_SettingsColumn
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_SettingsColumn", Strings.Culture); }
            }

            public static string Main_True
            {
                get { return Strings.ResourceManager.GetString("Main_True", Strings.Culture); }
            }

            public static string Main_False
            {
                get { return Strings.ResourceManager.GetString("Main_False", Strings.Culture); }
            }

            public static string FilterElementEditor_ModeLabel
            {
                get { return Strings.ResourceManager.GetString("FilterElementEditor_ModeLabel", Strings.Culture); }
            }

            public static string ModelingWizard_AccessDenied
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_AccessDenied", Strings.Culture); }
            }

            public static string ModelingWizard_MessageBoxError_Caption
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_MessageBoxError_Caption", Strings.Culture); }
            }

            public static string ModelingWizard_CloseButton
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_CloseButton", Strings.Culture); }
            }

            public static string ModelingWizard_RunButton
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_RunButton", Strings.Culture); }
            }

            public static string ModelingWizard_DomainControllerSelection_NameColumn
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_DomainControllerSelection_NameColumn", Strings.Culture); }
            }

            public static string ModelingWizard_DomainControllerSelection_SiteColumn
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_DomainControllerSelection_SiteColumn", Strings.Culture); }
            }

            public static string ModelingWizard_UserAndComputerSelection_ComputerInformationGroupHeader
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_UserAndComputerSelection_ComputerInformationGroupHeader", Strings.Culture); }
            }

            public static string ModelingWizard_UserAndComputerSelection_UserInformationGroupHeader
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_UserAndComputerSelection_UserInformationGroupHeader", Strings.Culture); }
            }

            public static string FontFamilyName
            {
                get { return Strings.ResourceManager.GetString("FontFamilyName", Strings.Culture); }
            }

            public static string ModelingTagsSelector_Title
            {
                get { return Strings.ResourceManager.GetString("ModelingTagsSelector_Title", Strings.Culture); }
            }

            public static string ModelingWizard_ChooseDesktopTagsButton
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_ChooseDesktopTagsButton", Strings.Culture); }
            }

            public static string PolicyDetails_ProductSelector_All
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ProductSelector_All", Strings.Culture); }
            }

            public static string PolicyDetails_ProductSelector_None
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ProductSelector_None", Strings.Culture); }
            }

            public static string PolicyDetails_ProductSelector_Multiple
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ProductSelector_Multiple", Strings.Culture); }
            }

            public static string ADScopeNode_DisplayName
            {
                get { return Strings.ResourceManager.GetString("ADScopeNode_DisplayName", Strings.Culture); }
            }

            public static string PolicyDetails_ProductSelector_SingleProductAllVersions
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ProductSelector_SingleProductAllVersions", Strings.Culture); }
            }

            public static string PolicyDetails_ProductSelector_SingleProductMultipleVersions
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ProductSelector_SingleProductMultipleVersions", Strings.Culture); }
            }

            public static string PolicyDetails_ProductSelector_SingleProductSingleVersion
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ProductSelector_SingleProductSingleVersion", Strings.Culture); }
            }

            public static string PolicyDetails_ProductSelector_FiltersLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ProductSelector_FiltersLabel", Strings.Culture); }
            }

            public static string PolicyDetails_ProductSelector_SettingsLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_ProductSelector_SettingsLabel", Strings.Culture); }
            }

            public static string DesktopModelingTagsSelector_TagsLabel
            {
                get { return Strings.ResourceManager.GetString("DesktopModelingTagsSelector_TagsLabel", Strings.Culture); }
            }

            public static string PolicyEditor_FiltersPropertySheetPageTitle
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_FiltersPropertySheetPageTitle", Strings.Culture); }
            }

            public static string ModelingWizard_Controller
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Controller", Strings.Culture); }
            }

            public static string PolicyEditor_IdentityPropertySheetPageTitle
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_IdentityPropertySheetPageTitle", Strings.Culture); }
            }

            public static string ModelingWizard_ControllerInformation
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_ControllerInformation", Strings.Culture); }
            }

            public static string PolicyEditor_SettingsPropertySheetPageTitle
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_SettingsPropertySheetPageTitle", Strings.Culture); }
            }

            public static string PolicyEditor_UpdateFailureDescription
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_UpdateFailureDescription", Strings.Culture); }
            }

            public static string PolicyEditor_FatalError
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_FatalError", Strings.Culture); }
            }

            public static string PolicyEditor_UpdateProgressMessage
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_UpdateProgressMessage", Strings.Culture); }
            }

            public static string PolicyEditor_UpdateProgressTitle
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_UpdateProgressTitle", Strings.Culture); }
            }

            public static string ModelingResults_ComputerPoliciesHeader
            {
                get { return Strings.ResourceManager.GetString("ModelingResults_ComputerPoliciesHeader", Strings.Culture); }
            }

            public static string ModelingResults_UserPoliciesHeader
            {
                get { return Strings.ResourceManager.GetString("ModelingResults_UserPoliciesHeader", Strings.Culture); }
            }

            public static string ModelingWizard_WelcomePageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_WelcomePageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_ResultsPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_ResultsPageInstructionText", Strings.Culture); }
            }

            public static string ModelingWizard_AdvancedSimulationOptionsPageTitle
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_AdvancedSimulationOptionsPageTitle", Strings.Culture); }
            }

            public static string ModelingWizard_AlternateActiveDirectoryPathsPageTitle
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_AlternateActiveDirectoryPathsPageTitle", Strings.Culture); }
            }

            public static string ModelingWizard_DomainControllerSelectionPageTitle
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_DomainControllerSelectionPageTitle", Strings.Culture); }
            }

            public static string ModelingWizard_FilterEvidenceSelectionsPageTitle
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_FilterEvidenceSelectionsPageTitle", Strings.Culture); }
            }

            public static string ModelingWizard_ResultsPageTitle
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_ResultsPageTitle", Strings.Culture); }
            }

            public static string ModelingWizard_SummaryPageTitle
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_SummaryPageTitle", Strings.Culture); }
            }

            public static string ModelingWizard_UserAndComputerSelectionPageTitle
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_UserAndComputerSelectionPageTitle", Strings.Culture); }
            }

            public static string ModelingWizard_WelcomePageTitle
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_WelcomePageTitle", Strings.Culture); }
            }

            public static string ModelingWizard_GpmcRsopWarning
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_GpmcRsopWarning", Strings.Culture); }
            }

            public static string DesktopKindPrivate
            {
                get { return Strings.ResourceManager.GetString("DesktopKindPrivate", Strings.Culture); }
            }

            public static string DesktopKindPrivateApp
            {
                get { return Strings.ResourceManager.GetString("DesktopKindPrivateApp", Strings.Culture); }
            }

            public static string DesktopKindShared
            {
                get { return Strings.ResourceManager.GetString("DesktopKindShared", Strings.Culture); }
            }

            public static string DesktopKindSharedApp
            {
                get { return Strings.ResourceManager.GetString("DesktopKindSharedApp", Strings.Culture); }
            }

            public static string ModelingWizard_NonAdminRsopWarning
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_NonAdminRsopWarning", Strings.Culture); }
            }

            public static string TemplatesList_Header
            {
                get { return Strings.ResourceManager.GetString("TemplatesList_Header", Strings.Culture); }
            }

            public static string TemplatesList_TypeColumn
            {
                get { return Strings.ResourceManager.GetString("TemplatesList_TypeColumn", Strings.Culture); }
            }

            public static string Templates_NewPolicyButton
            {
                get { return Strings.ResourceManager.GetString("Templates_NewPolicyButton", Strings.Culture); }
            }

            public static string Templates_NewTemplateButton
            {
                get { return Strings.ResourceManager.GetString("Templates_NewTemplateButton", Strings.Culture); }
            }

            public static string Templates_ActionsMenu
            {
                get { return Strings.ResourceManager.GetString("Templates_ActionsMenu", Strings.Culture); }
            }

            public static string Templates_ImportButton
            {
                get { return Strings.ResourceManager.GetString("Templates_ImportButton", Strings.Culture); }
            }

            public static string Templates_ExportButton
            {
                get { return Strings.ResourceManager.GetString("Templates_ExportButton", Strings.Culture); }
            }

            public static string Templates_PrerequisitesTabItem
            {
                get { return Strings.ResourceManager.GetString("Templates_PrerequisitesTabItem", Strings.Culture); }
            }

            public static string Templates_PropertiesTabItem
            {
                get { return Strings.ResourceManager.GetString("Templates_PropertiesTabItem", Strings.Culture); }
            }

            public static string Templates_SettingsListConfiguredSettingsColumn
            {
                get { return Strings.ResourceManager.GetString("Templates_SettingsListConfiguredSettingsColumn", Strings.Culture); }
            }

            public static string Templates_SettingsListValueColumn
            {
                get { return Strings.ResourceManager.GetString("Templates_SettingsListValueColumn", Strings.Culture); }
            }

            public static string Templates_SourceFactory
            {
                get { return Strings.ResourceManager.GetString("Templates_SourceFactory", Strings.Culture); }
            }

            public static string Templates_SourceUser
            {
                get { return Strings.ResourceManager.GetString("Templates_SourceUser", Strings.Culture); }
            }

            public static string TemplatesCompare_Header
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_Header", Strings.Culture); }
            }

            public static string Templates_UserType
            {
                get { return Strings.ResourceManager.GetString("Templates_UserType", Strings.Culture); }
            }

            public static string Templates_ComputerType
            {
                get { return Strings.ResourceManager.GetString("Templates_ComputerType", Strings.Culture); }
            }

            public static string TemplateDetails_SettingsTabItem
            {
                get { return Strings.ResourceManager.GetString("TemplateDetails_SettingsTabItem", Strings.Culture); }
            }

            public static string Templates_DeleteTemplateCaption
            {
                get { return Strings.ResourceManager.GetString("Templates_DeleteTemplateCaption", Strings.Culture); }
            }

            public static string Templates_ExportDialogFilter
            {
                get { return Strings.ResourceManager.GetString("Templates_ExportDialogFilter", Strings.Culture); }
            }

            public static string Templates_ExportDialogTitle
            {
                get { return Strings.ResourceManager.GetString("Templates_ExportDialogTitle", Strings.Culture); }
            }

            public static string Templates_ImportDialogTitle
            {
                get { return Strings.ResourceManager.GetString("Templates_ImportDialogTitle", Strings.Culture); }
            }

            public static string Templates_ImportFailureDescription
            {
                get { return Strings.ResourceManager.GetString("Templates_ImportFailureDescription", Strings.Culture); }
            }

            public static string PolicyEditor_EnableCheckBoxRestartRequired
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_EnableCheckBoxRestartRequired", Strings.Culture); }
            }

            public static string PolicyEditor_CreateTemplatePageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_CreateTemplatePageInstructionText", Strings.Culture); }
            }

            public static string PolicyEditor_TemplateIdentityPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_TemplateIdentityPageInstructionText", Strings.Culture); }
            }

            public static string PolicyEditor_TemplateSummaryPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_TemplateSummaryPageInstructionText", Strings.Culture); }
            }

            public static string PolicyEditor_CreateTemplateDescription
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_CreateTemplateDescription", Strings.Culture); }
            }

            public static string PolicyEditor_CreateTemplateFailureDescription
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_CreateTemplateFailureDescription", Strings.Culture); }
            }

            public static string PolicyEditor_EditTemplateHeader
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_EditTemplateHeader", Strings.Culture); }
            }

            public static string PolicyEditor_EditTemplateTitle
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_EditTemplateTitle", Strings.Culture); }
            }

            public static string PolicyEditor_NewTemplateHeader
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_NewTemplateHeader", Strings.Culture); }
            }

            public static string PolicyEditor_NewTemplateTitle
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_NewTemplateTitle", Strings.Culture); }
            }

            public static string PolicyEditor_TemplateCustomizationPageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_TemplateCustomizationPageInstructionText", Strings.Culture); }
            }

            public static string PolicyEditor_TemplateFailurePageInstructionText
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_TemplateFailurePageInstructionText", Strings.Culture); }
            }

            public static string PolicyEditor_UpdateTemplateFailureDescription
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_UpdateTemplateFailureDescription", Strings.Culture); }
            }

            public static string PolicyEditor_UpdateTemplateProgressMessage
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_UpdateTemplateProgressMessage", Strings.Culture); }
            }

            public static string PolicyEditor_UpdateTemplateProgressTitle
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_UpdateTemplateProgressTitle", Strings.Culture); }
            }

            public static string PolicyEditor_FilterSummaryItemTextFormat
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_FilterSummaryItemTextFormat", Strings.Culture); }
            }

            public static string PolicyEditor_FilterSummaryTextNone
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_FilterSummaryTextNone", Strings.Culture); }
            }

            public static string Policies_DefaultTemplateName
            {
                get { return Strings.ResourceManager.GetString("Policies_DefaultTemplateName", Strings.Culture); }
            }

            public static string PolicyEditor_NewPolicyBasedOnLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_NewPolicyBasedOnLabel", Strings.Culture); }
            }

            public static string PolicyEditor_NewTemplateBaseOnLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_NewTemplateBaseOnLabel", Strings.Culture); }
            }

            public static string PolicyEditor_Summary_BaseTemplateNameLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_Summary_BaseTemplateNameLabel", Strings.Culture); }
            }

            public static string PolicyEditor_Summary_ConfiguredFiltersLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_Summary_ConfiguredFiltersLabel", Strings.Culture); }
            }

            public static string PolicyEditor_Summary_ConfiguredSettingsLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_Summary_ConfiguredSettingsLabel", Strings.Culture); }
            }

            public static string PolicyEditor_Summary_PolicyDescriptionLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_Summary_PolicyDescriptionLabel", Strings.Culture); }
            }

            public static string PolicyEditor_TemplateCustomizationDisabledRadioButton
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_TemplateCustomizationDisabledRadioButton", Strings.Culture); }
            }

            public static string PolicyEditor_TemplateCustomizationEnabledRadioButton
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_TemplateCustomizationEnabledRadioButton", Strings.Culture); }
            }

            public static string PolicyEditor_TemplateDescriptionLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_TemplateDescriptionLabel", Strings.Culture); }
            }

            public static string PolicyEditor_TemplateNameLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_TemplateNameLabel", Strings.Culture); }
            }

            public static string Templates_SettingsListDefaultValueColumn
            {
                get { return Strings.ResourceManager.GetString("Templates_SettingsListDefaultValueColumn", Strings.Culture); }
            }

            public static string Policies_SaveAsTemplateButton
            {
                get { return Strings.ResourceManager.GetString("Policies_SaveAsTemplateButton", Strings.Culture); }
            }

            public static string Templates_ImportCollisionMessage
            {
                get { return Strings.ResourceManager.GetString("Templates_ImportCollisionMessage", Strings.Culture); }
            }

            public static string Templates_ImportOtherPhaseGPEditMessage
            {
                get { return Strings.ResourceManager.GetString("Templates_ImportOtherPhaseGPEditMessage", Strings.Culture); }
            }

            public static string Policies_SaveAsTemplateDialogTitle
            {
                get { return Strings.ResourceManager.GetString("Policies_SaveAsTemplateDialogTitle", Strings.Culture); }
            }

            public static string Policies_SaveAsTemplateSaveButton
            {
                get { return Strings.ResourceManager.GetString("Policies_SaveAsTemplateSaveButton", Strings.Culture); }
            }

            public static string Policies_SaveAsTemplateDescLabel
            {
                get { return Strings.ResourceManager.GetString("Policies_SaveAsTemplateDescLabel", Strings.Culture); }
            }

            public static string Policies_SaveAsTemplateNameLabel
            {
                get { return Strings.ResourceManager.GetString("Policies_SaveAsTemplateNameLabel", Strings.Culture); }
            }

            public static string Policies_SaveAsTemplateHeaderText
            {
                get { return Strings.ResourceManager.GetString("Policies_SaveAsTemplateHeaderText", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogButton
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogButton", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogDefaultsCheckbox
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogDefaultsCheckbox", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogHeader
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogHeader", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogPoliciesLabel
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogPoliciesLabel", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogTemplatesLabel
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogTemplatesLabel", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogTitle
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogTitle", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogError
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogError", Strings.Culture); }
            }

            public static string Templates_CompareViewButtonTooltip
            {
                get { return Strings.ResourceManager.GetString("Templates_CompareViewButtonTooltip", Strings.Culture); }
            }

            public static string Templates_ListViewButtonTooltip
            {
                get { return Strings.ResourceManager.GetString("Templates_ListViewButtonTooltip", Strings.Culture); }
            }

            public static string TemplateDetails_FiltersTabItem
            {
                get { return Strings.ResourceManager.GetString("TemplateDetails_FiltersTabItem", Strings.Culture); }
            }

            public static string ADScopeView_PoliciesHeaderText
            {
                get { return Strings.ResourceManager.GetString("ADScopeView_PoliciesHeaderText", Strings.Culture); }
            }

            public static string ADScopeView_TemplatesHeaderText
            {
                get { return Strings.ResourceManager.GetString("ADScopeView_TemplatesHeaderText", Strings.Culture); }
            }

            public static string TemplatesCompare_DefaultsColumnHeaderText
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_DefaultsColumnHeaderText", Strings.Culture); }
            }

            public static string TemplatesPropTab_DescLabel
            {
                get { return Strings.ResourceManager.GetString("TemplatesPropTab_DescLabel", Strings.Culture); }
            }

            public static string TemplatesPropTab_ModifiedByLabel
            {
                get { return Strings.ResourceManager.GetString("TemplatesPropTab_ModifiedByLabel", Strings.Culture); }
            }

            public static string TemplatesPropTab_ModifiedOnLabel
            {
                get { return Strings.ResourceManager.GetString("TemplatesPropTab_ModifiedOnLabel", Strings.Culture); }
            }

            public static string TemplatesPropTab_SourceLabel
            {
                get { return Strings.ResourceManager.GetString("TemplatesPropTab_SourceLabel", Strings.Culture); }
            }

            public static string PolicyDetails_LiveWarning
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_LiveWarning", Strings.Culture); }
            }

            public static string TemplatesCompare_ComputerPhase
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_ComputerPhase", Strings.Culture); }
            }

            public static string TemplatesCompare_UserPhase
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_UserPhase", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogItemText
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogItemText", Strings.Culture); }
            }

            public static string PolicyEditor_RemainingSteps1_Template
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_RemainingSteps1_Template", Strings.Culture); }
            }

            public static string ModelingWizard_AccessGatewayUseLabel
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_AccessGatewayUseLabel", Strings.Culture); }
            }

            public static string ModelingWizard_BranchRepeaterCheckBoxName
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_BranchRepeaterCheckBoxName", Strings.Culture); }
            }

            public static string ModelingWizard_BranchRepeaterLabel
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_BranchRepeaterLabel", Strings.Culture); }
            }

            public static string ModelingWizard_Summary_UseBranchRepeater
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_Summary_UseBranchRepeater", Strings.Culture); }
            }

            public static string Templates_ImportCollisionInternalNameMessage
            {
                get { return Strings.ResourceManager.GetString("Templates_ImportCollisionInternalNameMessage", Strings.Culture); }
            }

            public static string Templates_ImportCollisionReadOnlyMessage
            {
                get { return Strings.ResourceManager.GetString("Templates_ImportCollisionReadOnlyMessage", Strings.Culture); }
            }

            public static string TemplatesCompare_AddRemoveColumnsMenuItem
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_AddRemoveColumnsMenuItem", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogListLabel
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogListLabel", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogPoliciesGroup
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogPoliciesGroup", Strings.Culture); }
            }

            public static string TemplatesCompare_CompareTemplatesDialogTemplatesGroup
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_CompareTemplatesDialogTemplatesGroup", Strings.Culture); }
            }

            public static string TemplatesCompare_ShowAllSettingsMenuItem
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_ShowAllSettingsMenuItem", Strings.Culture); }
            }

            public static string PolicyEditor_Summary_PolicyNameLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_Summary_PolicyNameLabel", Strings.Culture); }
            }

            public static string PolicyEditor_Summary_SummaryHeading
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_Summary_SummaryHeading", Strings.Culture); }
            }

            public static string ModelingWizard_ChooseComputerContainerCaption
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_ChooseComputerContainerCaption", Strings.Culture); }
            }

            public static string ModelingWizard_ChooseComputerContainerTitle
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_ChooseComputerContainerTitle", Strings.Culture); }
            }

            public static string ModelingWizard_ChooseUserContainerCaption
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_ChooseUserContainerCaption", Strings.Culture); }
            }

            public static string ModelingWizard_ChooseUserContainerTitle
            {
                get { return Strings.ResourceManager.GetString("ModelingWizard_ChooseUserContainerTitle", Strings.Culture); }
            }

            public static string Templates_CompareViewCommandString
            {
                get { return Strings.ResourceManager.GetString("Templates_CompareViewCommandString", Strings.Culture); }
            }

            public static string Templates_ListViewCommandString
            {
                get { return Strings.ResourceManager.GetString("Templates_ListViewCommandString", Strings.Culture); }
            }

            public static string TemplatesCompare_ShowCommonSettingsCommandString
            {
                get { return Strings.ResourceManager.GetString("TemplatesCompare_ShowCommonSettingsCommandString", Strings.Culture); }
            }

            public static string TopNode_MachinesTab
            {
                get { return Strings.ResourceManager.GetString("TopNode_MachinesTab", Strings.Culture); }
            }

            public static string TopNode_ModelingTab
            {
                get { return Strings.ResourceManager.GetString("TopNode_ModelingTab", Strings.Culture); }
            }

            public static string TopNode_TemplatesTab
            {
                get { return Strings.ResourceManager.GetString("TopNode_TemplatesTab", Strings.Culture); }
            }

            public static string TopNode_UsersTab
            {
                get { return Strings.ResourceManager.GetString("TopNode_UsersTab", Strings.Culture); }
            }

            public static string PolicyDetails_SettingCategoriesCheckbox
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_SettingCategoriesCheckbox", Strings.Culture); }
            }

            public static string PolicyDetails_SettingDefaultLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_SettingDefaultLabel", Strings.Culture); }
            }

            public static string PolicyDetails_SettingDefaultsCheckbox
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_SettingDefaultsCheckbox", Strings.Culture); }
            }

            public static string PolicyDetails_SettingShowCheckboxesLabel
            {
                get { return Strings.ResourceManager.GetString("PolicyDetails_SettingShowCheckboxesLabel", Strings.Culture); }
            }

            public static string PolicyEditor_PageTitleCreate
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_PageTitleCreate", Strings.Culture); }
            }

            public static string PolicyEditor_PageTitleCustomization
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_PageTitleCustomization", Strings.Culture); }
            }

            public static string PolicyEditor_PageTitleFailure
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_PageTitleFailure", Strings.Culture); }
            }

            public static string PolicyEditor_PageTitleFilters
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_PageTitleFilters", Strings.Culture); }
            }

            public static string PolicyEditor_PageTitleIdentity
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_PageTitleIdentity", Strings.Culture); }
            }

            public static string PolicyEditor_PageTitleSettings
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_PageTitleSettings", Strings.Culture); }
            }

            public static string PolicyEditor_PageTitleSummary
            {
                get { return Strings.ResourceManager.GetString("PolicyEditor_PageTitleSummary", Strings.Culture); }
            }

            public static string TopNode_CompareTab
            {
                get { return Strings.ResourceManager.GetString("TopNode_CompareTab", Strings.Culture); }
            }

            public static string ModelingPopup_Title
            {
                get { return Strings.ResourceManager.GetString("ModelingPopup_Title", Strings.Culture); }
            }

            public static string StudioModeling_TimeAgo_DenominationDay
            {
                get { return Strings.ResourceManager.GetString("StudioModeling_TimeAgo_DenominationDay", Strings.Culture); }
            }

            public static string StudioModeling_TimeAgo_DenominationDays
            {
                get { return Strings.ResourceManager.GetString("StudioModeling_TimeAgo_DenominationDays", Strings.Culture); }
            }

            public static string StudioModeling_TimeAgo_DenominationHour
            {
                get { return Strings.ResourceManager.GetString("StudioModeling_TimeAgo_DenominationHour", Strings.Culture); }
            }

            public static string StudioModeling_TimeAgo_DenominationHours
            {
                get { return Strings.ResourceManager.GetString("StudioModeling_TimeAgo_DenominationHours", Strings.Culture); }
            }

            public static string StudioModeling_TimeAgo_DenominationMinute
            {
                get { return Strings.ResourceManager.GetString("StudioModeling_TimeAgo_DenominationMinute", Strings.Culture); }
            }

            public static string StudioModeling_TimeAgo_DenominationMinutes
            {
                get { return Strings.ResourceManager.GetString("StudioModeling_TimeAgo_DenominationMinutes", Strings.Culture); }
            }

            public static string StudioModeling_ComputerColumn
            {
                get { return Strings.ResourceManager.GetString("StudioModeling_ComputerColumn", Strings.Culture); }
            }

            public static string StudioModeling_LaunchWizardCommandString
            {
                get { return Strings.ResourceManager.GetString("StudioModeling_LaunchWizardCommandString", Strings.Culture); }
            }

            public static string StudioModeling_ViewReportCommandString
            {
                get { return Strings.ResourceManager.GetString("StudioModeling_ViewReportCommandString", Strings.Culture); }
            }

            public static string Templates_SettingsListPhaseColumn
            {
                get { return Strings.ResourceManager.GetString("Templates_SettingsListPhaseColumn", Strings.Culture); }
            }
        }
    }
}
