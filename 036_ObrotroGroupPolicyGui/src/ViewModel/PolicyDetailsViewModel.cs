/*
 * Setting FilterSet, or a Refresh from the resolved IPolicyDetailsRefresh, calls Update. Update
 * rebuilds both category lists, restores the previous selections where they still exist, and then
 * refreshes the settings and filter lists. Every command passes the bool from its PolicyTasks call
 * to Change, and only a true result saves the scope through IScopeSave and rebuilds the lists. The
 * search reruns only the settings list, which combines the selected category's match function with
 * the search text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Obrotro.Collections;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.Presentation.Input;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// The settings and filters of one policy or template: category lists, a search over the settings, and the
    /// commands that add, edit and remove settings and filters (through PolicyTasks). After each change the scope is
    /// saved through the registered IScopeSave and the lists are rebuilt.
    /// </summary>
    public sealed class PolicyDetailsViewModel : INotifyPropertyChanged
    {
        public PolicyDetailsViewModel(IUnityContainer container)
        {
            Container = container;
            PropertyBag = new PropertyBag();
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            Tasks = new PolicyTasks(container);
            ScopeSave = container.Resolve<IScopeSave>();
            // Changes made elsewhere reach this view only through this event; with a source that
            // never raises it, only this view's own commands trigger a rebuild.
            container.Resolve<IPolicyDetailsRefresh>().Refresh += (s, e) => Update();

            Search = new SearchViewModel();
            // Running or cancelling a search only re-filters Settings and leaves the category
            // lists as they are.
            Search.Execute = UpdateSettings;
            Search.Cancel = UpdateSettings;

            // Add applies only to unconfigured settings, while edit and remove apply only to
            // configured ones. The parameter is the row's view model, and CanExecute checks its
            // type before the casts in Execute run.
            AddSettingCommand = new RelayCommand(o => Change(Tasks.AddSetting(FilterSet, ((SettingViewModel)o).Setting)), o => o is SettingViewModel && !((SettingViewModel)o).Setting.Configured);
            EditSettingCommand = new RelayCommand(o => Change(Tasks.EditSetting(FilterSet, ((SettingViewModel)o).Setting)), o => o is SettingViewModel && ((SettingViewModel)o).Setting.Configured);
            RemoveSettingCommand = new RelayCommand(o => Change(Tasks.RemoveSetting(((SettingViewModel)o).Setting)), o => o is SettingViewModel && ((SettingViewModel)o).Setting.Configured);
            // Filter commands need the edited set to be a FilterSet, because the PolicyTasks
            // filter calls take that type. Adding a filter is also refused for an unfiltered set.
            AddFilterCommand = new RelayCommand(o => Change(Tasks.AddFilter((FilterSet)FilterSet, ((FilterViewModel)o).FilterAttribute)), o => o is FilterViewModel && FilterSet is FilterSet && !FilterSet.IsUnfiltered);
            EditFilterCommand = new RelayCommand(o => Change(Tasks.EditFilter((FilterSet)FilterSet, ((FilterViewModel)o).FilterAttribute)), o => o is FilterViewModel && ((FilterViewModel)o).Configured && FilterSet is FilterSet);
            RemoveFilterCommand = new RelayCommand(o => Change(Tasks.RemoveFilter((FilterSet)FilterSet, ((FilterViewModel)o).FilterAttribute)), o => o is FilterViewModel && ((FilterViewModel)o).Configured && FilterSet is FilterSet);
        }

        private IUnityContainer Container { get; }

        private PropertyBag PropertyBag { get; }

        private PolicyTasks Tasks { get; }

        private IScopeSave ScopeSave { get; }

        public SearchViewModel Search { get; }

        public FilterSetBase FilterSet
        {
            get { return PropertyBag.Get<FilterSetBase>("FilterSet"); }
            set
            {
                PropertyBag.Set("FilterSet", value);
                // Rebuilds every list for the new set. Setting null leaves the old lists in place,
                // because Update returns early.
                Update();
            }
        }

        public IList<CategoryViewModel> SettingCategories
        {
            get { return PropertyBag.Get<IList<CategoryViewModel>>("SettingCategories"); }
            private set { PropertyBag.Set("SettingCategories", value); }
        }

        public CategoryViewModel SelectedSettingCategory
        {
            get { return PropertyBag.Get<CategoryViewModel>("SelectedSettingCategory"); }
            set
            {
                PropertyBag.Set("SelectedSettingCategory", value);
                if (value != null)
                {
                    // Marks the entry itself as selected, then re-filters the settings with it.
                    value.IsSelected = true;
                }
                UpdateSettings();
            }
        }

        public IList<SettingViewModel> Settings
        {
            get { return PropertyBag.Get<IList<SettingViewModel>>("Settings"); }
            private set { PropertyBag.Set("Settings", value); }
        }

        public IList<CategoryViewModel> FilterCategories
        {
            get { return PropertyBag.Get<IList<CategoryViewModel>>("FilterCategories"); }
            private set { PropertyBag.Set("FilterCategories", value); }
        }

        public CategoryViewModel SelectedFilterCategory
        {
            get { return PropertyBag.Get<CategoryViewModel>("SelectedFilterCategory"); }
            set
            {
                PropertyBag.Set("SelectedFilterCategory", value);
                if (value != null)
                {
                    value.IsSelected = true;
                }
                UpdateFilters();
            }
        }

        public IList<FilterViewModel> Filters
        {
            get { return PropertyBag.Get<IList<FilterViewModel>>("Filters"); }
            private set { PropertyBag.Set("Filters", value); }
        }

        public ICommand AddSettingCommand { get; }

        public ICommand EditSettingCommand { get; }

        public ICommand RemoveSettingCommand { get; }

        public ICommand AddFilterCommand { get; }

        public ICommand EditFilterCommand { get; }

        public ICommand RemoveFilterCommand { get; }

        public void ClearAllSearches()
        {
            Search.Clear();
        }

        private void Change(bool changed)
        {
            // A false result means the task changed nothing, so nothing is saved or rebuilt.
            if (!changed)
            {
                return;
            }
            // Saves after each effective change rather than in batches, and the rebuild then shows
            // the changed set.
            ScopeSave.Save();
            Update();
        }

        private void Update()
        {
            var filterSet = FilterSet;
            if (filterSet == null)
            {
                return;
            }
            // The first three entries are fixed: All, Configured and a separator. The category
            // entries follow them.
            var settingCategories = new List<CategoryViewModel>
            {
                new CategoryViewModel("All", (c, o) => true, c => { }, CategoryType.All, 0),
                new CategoryViewModel("Configured", (c, o) => ((SettingViewModel)o).Setting.Configured, c => { }, CategoryType.Configured, 0),
                CategoryViewModel.CreateSeparator()
            };
            // Adds one entry per distinct non-empty category of the set's settings, compared
            // case-insensitively and sorted by name. Its match function compares a setting's
            // category with the entry's path, also ignoring case. Example: categories "Audio",
            // "audio" and "" give a single entry, "Audio", the first spelling seen.
            settingCategories.AddRange(filterSet.Settings.Values.Select(s => s.Definition.Category).Where(c => !string.IsNullOrEmpty(c)).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(c => c)
                .Select(c => new CategoryViewModel(c, c, (cat, o) => string.Equals(((SettingViewModel)o).Definition.Category, cat.Path, StringComparison.OrdinalIgnoreCase), x => { }, CategoryType.Category, 1)));
            var selectedSetting = SelectedSettingCategory;
            SettingCategories = settingCategories;
            // Written through the bag rather than the property, so the setter's IsSelected marking
            // and its UpdateSettings call are skipped, and the lists are refreshed once below. The
            // old choice is kept when an entry of the same type and path exists; otherwise All is
            // selected, as after switching to a set whose settings lack that category.
            PropertyBag.Set("SelectedSettingCategory", settingCategories.FirstOrDefault(c => selectedSetting != null && c.CategoryType == selectedSetting.CategoryType && c.Path == selectedSetting.Path) ?? settingCategories[0]);

            var filterCategories = new List<CategoryViewModel>
            {
                new CategoryViewModel("All", (c, o) => true, c => { }, CategoryType.All, 0),
                new CategoryViewModel("Configured", (c, o) => ((FilterViewModel)o).Configured, c => { }, CategoryType.Configured, 0)
            };
            var selectedFilter = SelectedFilterCategory;
            FilterCategories = filterCategories;
            // Filter entries have no path, so the old choice is matched by type alone.
            PropertyBag.Set("SelectedFilterCategory", filterCategories.FirstOrDefault(c => selectedFilter != null && c.CategoryType == selectedFilter.CategoryType) ?? filterCategories[0]);

            UpdateSettings();
            UpdateFilters();
        }

        private void UpdateSettings()
        {
            var filterSet = FilterSet;
            var category = SelectedSettingCategory;
            if (filterSet == null || category == null)
            {
                return;
            }
            var text = Search.SearchText;
            // New row view models are built on every refresh. The search keeps settings whose
            // display name contains the text, ignoring case under the current culture, and empty
            // text keeps them all. Example: "print" matches "Printer mapping".
            Settings = filterSet.Settings.Values.Select(s => new SettingViewModel(s))
                .Where(s => category.MatchFunc(category, s))
                .Where(s => string.IsNullOrEmpty(text) || s.Definition.DisplayName.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .OrderBy(s => s.Definition.DisplayName)
                .ToList();
        }

        private void UpdateFilters()
        {
            var filterSet = FilterSet;
            var category = SelectedFilterCategory;
            if (filterSet == null || category == null)
            {
                return;
            }
            // Builds one row per filter kind the set offers, each given the set's filter nodes of
            // that kind (an empty list when none exist), then narrows the rows by the selected
            // filter category.
            Filters = filterSet.Filters.AvailableFilters
                .Select(d => new FilterViewModel(d, filterSet.Filters.Where(n => n.Definition == d).ToList()))
                .Where(f => category.MatchFunc(category, f))
                .ToList();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
