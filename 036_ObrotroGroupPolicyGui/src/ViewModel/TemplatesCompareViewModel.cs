/*
 * The constructor starts with the defaults column and every stored template, then builds the grid.
 * The choose dialog edits the same setup object. Update rebuilds columns and rows from that setup
 * after a confirmed choice or a switch between all and common settings. Clicking a column sets
 * SelectedFilterSet, which the shared TemplateCommands read for new policy, export and delete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Obrotro.Collections;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Gui.Views;
using Obrotro.Presentation.Input;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// Compares the settings of the chosen templates and policies column by column (optionally next to the defaults),
    /// showing all settings or only those configured in every column.
    /// </summary>
    public sealed class TemplatesCompareViewModel : INotifyPropertyChanged
    {
        private readonly TemplateCommands _commands;
        /// <summary>
        /// Shared with the choose dialog, which edits it in place; defaults show until that setup
        /// turns them off.
        /// </summary>
        private readonly CompareChooseSetup _setup = new CompareChooseSetup { ShowDefaults = true };

        public TemplatesCompareViewModel(IUnityContainer container)
        {
            Container = container;
            PropertyBag = new PropertyBag();
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            _commands = new TemplateCommands(container, () => SelectedFilterSet);
            AddRemoveColumnsCommand = new RelayCommand(o => ChooseColumns());
            ShowAllSettingsCommand = new RelayCommand(o => { ShowCommonSettingsOnly = false; Update(); });
            ShowCommonSettingsCommand = new RelayCommand(o => { ShowCommonSettingsOnly = true; Update(); });
            _setup.FilterSets = TemplateManager.LoadTemplates().Templates.Cast<FilterSetBase>().ToList();
            Update();
        }

        private IUnityContainer Container { get; }

        private PropertyBag PropertyBag { get; }

        public IList<TemplatesCompareColumnViewModel> Columns
        {
            get { return PropertyBag.Get<IList<TemplatesCompareColumnViewModel>>("Columns"); }
            private set { PropertyBag.Set("Columns", value); }
        }

        public IList<TemplatesCompareItemViewModel> Items
        {
            get { return PropertyBag.Get<IList<TemplatesCompareItemViewModel>>("Items"); }
            private set { PropertyBag.Set("Items", value); }
        }

        public bool ShowCommonSettingsOnly
        {
            get { return PropertyBag.Get<bool>("ShowCommonSettingsOnly"); }
            private set { PropertyBag.Set("ShowCommonSettingsOnly", value); }
        }

        public FilterSetBase SelectedFilterSet
        {
            get { return PropertyBag.Get<FilterSetBase>("SelectedFilterSet"); }
            private set { PropertyBag.Set("SelectedFilterSet", value); }
        }

        public ICommand NewPolicyCommand => _commands.NewPolicyCommand;

        public ICommand ImportTemplateCommand => _commands.ImportTemplateCommand;

        public ICommand ExportTemplateCommand => _commands.ExportTemplateCommand;

        public ICommand DeleteTemplateCommand => _commands.DeleteTemplateCommand;

        public ICommand AddRemoveColumnsCommand { get; }

        public ICommand ShowAllSettingsCommand { get; }

        public ICommand ShowCommonSettingsCommand { get; }

        private void ChooseColumns()
        {
            using (var child = Container.CreateChildContainer())
            {
                // The dialog gets this very setup instance, and the grid is rebuilt only when the
                // dialog returns true.
                child.RegisterInstance(_setup);
                if (child.Resolve<IDialogHost>().ShowDialog(child.Resolve<CompareChooseDialog>()))
                {
                    Update();
                }
            }
        }

        private void Update()
        {
            var columns = new List<TemplatesCompareColumnViewModel>();
            if (_setup.ShowDefaults)
            {
                columns.Add(new TemplatesCompareColumnViewModel { Header = Strings.TemplatesCompare_DefaultsColumnHeaderText, IsDefault = true, Commands = this });
            }
            // A null list of sets leaves only the defaults column, if it is shown.
            foreach (var filterSet in _setup.FilterSets ?? new List<FilterSetBase>())
            {
                columns.Add(new TemplatesCompareColumnViewModel
                {
                    Header = filterSet.LocalizedName,
                    FilterSet = filterSet,
                    Commands = this,
                    SelectedAction = c => SelectedFilterSet = c.FilterSet
                });
            }
            // Tab order follows column order, so the defaults column comes first when present.
            for (var i = 0; i < columns.Count; i++)
            {
                columns[i].TabIndex = i;
            }

            // Rows are the settings configured in at least one set column, each definition once,
            // sorted by display name. The defaults column has no set and adds no rows.
            var definitions = columns.Where(c => c.FilterSet != null)
                .SelectMany(c => c.FilterSet.Settings.Values.Where(s => s.Configured).Select(s => s.Definition))
                .Distinct().OrderBy(d => d.DisplayName).ToList();
            var items = new List<TemplatesCompareItemViewModel>();
            foreach (var definition in definitions)
            {
                // Makes one cell per column in column order. The defaults cell gets a null
                // instance, and so does a set whose settings lack the definition.
                var cells = columns.Select(c => new TemplatesCompareItemValueCellViewModel
                {
                    SettingDefinition = definition,
                    SettingInstance = c.FilterSet == null ? null : c.FilterSet.Settings.Values.FirstOrDefault(s => s.Definition == definition),
                    IsDefaultColumn = c.IsDefault
                }).ToList();
                // Counts the distinct shown values across all cells, defaults included. Example:
                // defaults "1", T1 "1" and T2 "2" give two values, so every cell and the row are
                // marked different.
                var values = cells.Select(c => c.ValueString).Distinct().Count();
                foreach (var cell in cells)
                {
                    cell.IsDifferent = values > 1;
                }
                // In common mode a row is dropped when any set column leaves the setting
                // unconfigured, and the defaults column is not checked. Example: a setting
                // configured in T1 but not in T2 is hidden.
                if (ShowCommonSettingsOnly && cells.Any(c => !c.IsDefaultColumn && !c.IsConfigured))
                {
                    continue;
                }
                items.Add(new TemplatesCompareItemViewModel { Name = definition.DisplayName, Category = definition.Category, IsDifferent = values > 1, ValueCells = cells });
            }
            // Columns are published before Items, and each is a new list, so bindings see a
            // replacement rather than an edit.
            Columns = columns;
            Items = items;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
