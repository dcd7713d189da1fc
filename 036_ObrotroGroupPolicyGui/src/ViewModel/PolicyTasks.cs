/*
 * Opens modal dialogs and yes/no prompts for policy, setting and filter tasks, and each method
 * returns the result of the dialog it shows. Editing tasks create a child of the root container
 * for each call and register a setup object in it. They then resolve the dialog host and the
 * dialog view from that child, so anything resolved there can obtain the setup. The child is
 * disposed when the dialog closes. Removal tasks first ask for confirmation through the root
 * container's dialog host and change data only after a positive answer.
 */
using System.Linq;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Gui.Views;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.Windows;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class PolicyTasks
    {
        /// <summary>
        /// The container is kept as the root from which per-dialog child containers are created and
        /// shared services are resolved.
        /// </summary>
        public PolicyTasks(IUnityContainer container)
        {
            Container = container;
        }

        public bool CreatePolicy()
        {
            // The child container keeps the setup registration out of the root, and the using
            // block disposes it, with its registrations, once the dialog closes.
            using (var container = Container.CreateChildContainer())
            {
                var setup = new PolicyEditorSetup { Mode = PolicyEditorMode.NewPolicy };

                container.RegisterInstance(setup);
                var dialog = container.Resolve<IDialogHost>();
                // The dialog host's result is passed straight back to the caller.
                return dialog.ShowDialog(container.Resolve<PolicyEditorDialog>());
            }
        }

        public bool EditPolicy(FilterSet filterSet)
        {
            using (var container = Container.CreateChildContainer())
            {
                // Unlike CreatePolicy, the setup carries the filter set being edited.
                var setup = new PolicyEditorSetup { Mode = PolicyEditorMode.EditPolicy, FilterSet = filterSet };

                container.RegisterInstance(setup);
                var dialog = container.Resolve<IDialogHost>();
                return dialog.ShowDialog(container.Resolve<PolicyEditorDialog>());
            }
        }

        public bool DeletePolicy(FilterSet filterSet)
        {
            var messageBox = new CtxMessageBox
            {
                Caption = Strings.Policies_DeletePolicyCaption,
                Icon = CtxMessageBoxIcon.Warning,
                Text = Strings.Policies_DeletePolicyText(filterSet.Name),
                Buttons = CtxMessageBoxButton.YesNo
            };
            // If the prompt does not return true, nothing is deleted and false is returned.
            if (!Container.Resolve<IDialogHost>().ShowDialog(messageBox))
            {
                return false;
            }

            // The scope comes from a named registration: Phase.Machine selects "computerScope",
            // and every other phase selects "userScope".
            var scope = Container.Resolve<Scope>(filterSet.Phase == Phase.Machine ? "computerScope" : "userScope");
            scope.DeleteFilterSet(filterSet);
            return true;
        }

        public bool SavePolicyAsTemplate(FilterSet filterSet)
        {
            using (var container = Container.CreateChildContainer())
            {
                // The filter set itself is registered here, not wrapped in a setup object.
                container.RegisterInstance(filterSet);

                var dialog = container.Resolve<IDialogHost>();
                return dialog.ShowDialog(container.Resolve<PolicySaveAsTemplateDialog>());
            }
        }

        public bool AddSetting(FilterSetBase filterSet, SettingInstance setting)
        {
            using (var container = Container.CreateChildContainer())
            {
                container.RegisterInstance(new SettingEditorSetup(filterSet, setting));

                var result = container.Resolve<IDialogHost>().ShowDialog(container.Resolve<SettingEditorDialog>());

                // The setting is marked configured only when the dialog returns true, so a
                // cancelled add leaves its state as it was.
                if (result)
                {
                    setting.SetConfigured();
                }
                return result;
            }
        }

        /// <summary>
        /// This is the same flow as AddSetting, but it never calls SetConfigured, because the
        /// setting is left in whatever state the dialog produces.
        /// </summary>
        public bool EditSetting(FilterSetBase filterSet, SettingInstance setting)
        {
            using (var container = Container.CreateChildContainer())
            {
                container.RegisterInstance(new SettingEditorSetup(filterSet, setting));

                return container.Resolve<IDialogHost>().ShowDialog(container.Resolve<SettingEditorDialog>());
            }
        }

        public bool RemoveSetting(SettingInstance setting)
        {
            var messageBox = new CtxMessageBox
            {
                Caption = Strings.PolicyDetails_RemoveSettingCaption,
                Icon = CtxMessageBoxIcon.Warning,
                Text = Strings.PolicyDetails_RemoveSettingText(setting.Definition.DisplayName),
                Buttons = CtxMessageBoxButton.YesNo
            };
            if (!Container.Resolve<IDialogHost>().ShowDialog(messageBox))
            {
                return false;
            }

            // The setting is reset to its default and then marked as not configured, so it is
            // taken out of the policy.
            setting.RevertToDefault();
            setting.SetNotConfigured();
            return true;
        }

        public bool AddFilter(FilterSet filterSet, FilterDefinition filterAttribute)
        {
            using (var container = Container.CreateChildContainer())
            {
                container.RegisterInstance(new FilterEditorSetup(filterSet, filterAttribute));

                // A singleton filter gets both setup objects and the singleton editor. Any other
                // filter gets only FilterEditorSetup and the general filter editor.
                if (filterAttribute.IsSingletonFilter)
                {
                    container.RegisterInstance(new FilterElementEditorSetup(filterSet, filterAttribute));
                    return container.Resolve<IDialogHost>().ShowDialog(container.Resolve<FilterSingletonEditorDialog>());
                }

                return container.Resolve<IDialogHost>().ShowDialog(container.Resolve<FilterEditorDialog>());
            }
        }

        /// <summary>
        /// This follows the same steps as AddFilter, so both editors receive identical setups
        /// whether the filter is new or existing.
        /// </summary>
        public bool EditFilter(FilterSet filterSet, FilterDefinition filterAttribute)
        {
            using (var container = Container.CreateChildContainer())
            {
                container.RegisterInstance(new FilterEditorSetup(filterSet, filterAttribute));

                if (filterAttribute.IsSingletonFilter)
                {
                    container.RegisterInstance(new FilterElementEditorSetup(filterSet, filterAttribute));
                    return container.Resolve<IDialogHost>().ShowDialog(container.Resolve<FilterSingletonEditorDialog>());
                }
                return container.Resolve<IDialogHost>().ShowDialog(container.Resolve<FilterEditorDialog>());
            }
        }

        public bool RemoveFilter(FilterSet filterSet, FilterDefinition filterAttribute)
        {
            var messageBox = new CtxMessageBox
            {
                Caption = Strings.PolicyDetails_RemoveFilterCaption,
                Icon = CtxMessageBoxIcon.Warning,
                Text = Strings.PolicyDetails_RemoveFilterText(filterAttribute.LocalizedName),
                Buttons = CtxMessageBoxButton.YesNo
            };
            if (!Container.Resolve<IDialogHost>().ShowDialog(messageBox))
            {
                return false;
            }

            // ToList takes a snapshot first, because removing from Filters while the Where query
            // is still enumerating it would break the enumeration. Every filter with this
            // definition is removed. If none match, the method still returns true.
            foreach (var filter in filterSet.Filters.Where(x => x.Definition == filterAttribute).ToList())
            {
                filterSet.Filters.Remove(filter);
            }
            return true;
        }

        /// <summary>
        /// This holds the root container given to the constructor. Every child container is created
        /// from it.
        /// </summary>
        private IUnityContainer Container { get; set; }
    }
}
