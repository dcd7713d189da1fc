/*
 * Row and cell view models for comparing setting values across templates; each row holds one value
 * cell per compared column, and rows and cells each carry their own difference flag.
 */
using System.Collections.Generic;
using Obrotro.GroupPolicy.DataModel;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class TemplatesCompareItemViewModel
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public bool IsDifferent { get; set; }
        public IList<TemplatesCompareItemValueCellViewModel> ValueCells { get; set; }
    }

    public sealed class TemplatesCompareItemValueCellViewModel
    {
        public SettingDefinition SettingDefinition { get; set; }
        public SettingInstance SettingInstance { get; set; }
        public bool IsDefaultColumn { get; set; }
        public bool IsDifferent { get; set; }
        public bool IsConfigured => SettingInstance != null && SettingInstance.Configured;
        public string ValueString
        {
            get
            {
                // A null instance counts as unconfigured, so the default column falls back to the
                // definition's default summary while other columns show a dash.
                if (SettingInstance == null || !SettingInstance.Configured)
                {
                    if (!IsDefaultColumn)
                    {
                        return "-";
                    }
                    return SettingDefinition.DefaultSummaryString;
                }
                return SettingInstance.Summary;
            }
        }
    }
}
