using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;
using Obrotro;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.Presentation.Input;
using Obrotro.Collections;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Gui.ViewModel;
using Obrotro.GroupPolicy.Gui.Views;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// Holds the generated modeling reports and the commands that view, delete, refresh and create
    /// them.
    /// </summary>
    public class ModelingListViewModel : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// This constructor leaves Container, PropertyBag and the commands null. Members that read
        /// them throw NullReferenceException.
        /// </summary>
        public ModelingListViewModel()
        {
        }

        public ModelingListViewModel(IUnityContainer container)
        {
            Container = container;
            PropertyBag = new PropertyBag();
            // Changes stored in the bag are forwarded as this object's PropertyChanged.
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

            var context = container.Resolve<IScopeContext>();
            // UpdateSelection is looked up only outside GPEdit. If it is not registered it stays
            // null, and the SelectedReport setter checks for that.
            if (!context.IsRunningInGPEdit)
            {
                // The Studio ModelingPluginNode not created in Studio is null when trying to resolve the UpdateSelection action bridge
                // This try/catch block handles UI instances (views/detail panel/action pane) not created in Studio such as
                // ModelingWizard so bridge won't cause an error.
                try
                {
                    UpdateSelection = container.Resolve<Action>("UpdateSelection");
                }
                catch (ResolutionFailedException)
                {
                }
            }
            
            // Create commands
            InitializeCommands();

            // Register refresh action bridge
            var bridge = container.Resolve<ActionBridge>();
            // The handler reads RefreshCommand when Refresh is raised, so InitializeCommands must
            // have run before this line.
            bridge.Refresh += (s, e) => this.RefreshCommand.Execute(null);
        }


        #endregion

        #region Private Members

        IUnityContainer Container { get; set; }

        #endregion

        #region Public Members

        PropertyBag PropertyBag { get; set; }

        /// <summary>
        /// The action to execute when the selected report changes.
        /// </summary>
        public Action UpdateSelection;

        /// <summary>
        /// The report currently selected.
        /// </summary>
        public ModelingItemViewModel SelectedReport
        {
            get { return PropertyBag.Get<ModelingItemViewModel>("SelectedReport"); }
            set
            {
                // The new value is stored before UpdateSelection runs, so the callback sees the
                // current selection. The callback also runs when the selection is set to null.
                PropertyBag.Set("SelectedReport", value);
                // When the modeling list view displays in the tab, UpdateSelection methods has a null reference. Unit tests have
                // similar problems when the update selection isn't needed.
                if (UpdateSelection != null)
                {
                    UpdateSelection();
                }
            }
        }

        /// <summary>
        /// A list of archived modeling policy resultant sets
        /// </summary>
        public IList<ModelingItemViewModel> ModelingReports
        {
            get
            {
                // Stays null until the first wizard run adds a report.
                return PropertyBag.Get<IList<ModelingItemViewModel>>("ModelingReports");
            }
            private set
            {
                PropertyBag.Set("ModelingReports", value);
            }
        }

        /// <summary>
        /// Launch the report double clicked in the LV when you double click
        /// it.
        /// </summary>
        public void ItemDoubleClick()
        {
            DisplayModelingPopup();
        }
        
        /// <summary>
        /// Displays the selected modeling report in the GP modeling result viewer.
        /// </summary>
        private void DisplayModelingPopup()
        {
            if (SelectedReport == null)
            {
                return;
            }

            // Show is non-modal, so several report viewers can be open at once.
            var viewer = new Obrotro.GroupPolicy.Gui.Views.ModelingPopup(SelectedReport.Modeling, Container);
            viewer.Show();
        }

        /// <summary>
        /// Launch's the modeling wizard and adds the generated results to ModelingReports.
        /// </summary>
        private void DisplayModelingWizard()
        {
            // Setup modeling wizard with the current scope: computer, user, or user and computer
            var scope = new ModelingScopeContext
                            {
                                IsBinaryFormat = false,
                                MachinePolicyDocument = Container.Resolve<Stream>("computerDocument"),
                                UserPolicyDocument = Container.Resolve<Stream>("userDocument"),
                            };
            // The scope must be registered before the wizard is resolved so the wizard receives
            // it. Each launch replaces the previous registration.
            Container.RegisterInstance(scope);
            
            var wizard = Container.Resolve<ModelingWizard>();
            // If the wizard is cancelled, no report is added and the selection is unchanged.
            if (!Container.Resolve<IDialogHost>().ShowDialog(wizard))
            {
                return;
            }

            // The new list is built as a copy, and the property is later given a fresh instance
            // rather than being modified in place.
            var list = ModelingReports == null ? new List<ModelingItemViewModel>() : ModelingReports.ToList();

            var modelingListModel = new ModelingListModel(wizard.ViewModel.ResultNodeName,
                                                          wizard.ViewModel.SelectedUser,
                                                          wizard.ViewModel.SelectedComputer,
                                                          wizard.ViewModel.ModelingHtmlUserResults,
                                                          wizard.ViewModel.ModelingHtmlComputerResults,
                                                          wizard.ViewModel.GeneratedTime);

            var item = new ModelingItemViewModel(modelingListModel);

            list.Add(item);

            if (ModelingReports != null)
            {
                ModelingReports.Clear();
            }
                    
            // Reports are kept sorted by Name with the default string comparer. Duplicate names
            // are both kept.
            ModelingReports = list.OrderBy(r => r.Name).ToList();
            // Selecting the new item also runs UpdateSelection.
            SelectedReport = item;
        }

        #endregion

        #region Bridge Commands

        /// <summary>
        /// Initializes all ViewModel commands as well as their accompanying (bound) captions.
        /// </summary>
        void InitializeCommands()
        {
            // The command bound to the Refresh command in the action pane
            RefreshCommand = new RelayCommand(
                o =>
                {
                    // Refresh before any report exists does nothing.
                    if(ModelingReports == null)
                    {
                        return;
                    }
                    foreach (var report in ModelingReports)
                    {
                        // Update only raises a change notification. The relative time is
                        // recomputed from the clock when it is read.
                        report.Update();
                    }
                });

            // The command bound to the View Report command in the action pane
            ViewReportCommand = new RelayCommand(
                o => DisplayModelingPopup(),
                o => SelectedReport != null);

            // The command bound to the Delete command in the action pane
            DeleteCommand = new RelayCommand(
                o =>
                {
                    // CanExecute guarantees a selection here. Remove matches the item by
                    // reference, and the rest are re-sorted into a new list.
                    ModelingReports.Remove(SelectedReport);
                    var list = ModelingReports.OrderBy(r => r.Name).ToList();
                    ModelingReports.Clear();
                    ModelingReports = list;
                    SelectedReport = null;
                },
                o => SelectedReport != null);

            // The command bound to the Launch Modeling Wizard command in the action pane
            LaunchModelingWizardCommand = new RelayCommand(
                o => DisplayModelingWizard());
            
            // Register commands and captions for external use
            var resources = Container.Resolve<HostResources>();
            // Outside Studio, the commands are not published to CommandDictionary.
            if (!resources.IsRunningInStudio)
            {
                return;
            }
            if (resources.CommandDictionary == null)
            {
                resources.CommandDictionary = new Dictionary<string, object>();
            }
            // to catch changes to the selected report name, we need to use a Func so it will get re-eval'ed everytime.
            resources.CommandDictionary["LaunchModelingWizard"] = LaunchModelingWizardCommand;
            resources.CommandDictionary["ViewModelingReport"] = ViewReportCommand;
            resources.CommandDictionary["DeleteModelingReport"] = DeleteCommand;
            // Returns an empty string when nothing is selected.
            Func<string> selectedReportName = () => (SelectedReport == null ? string.Empty : SelectedReport.Name);
            resources.CommandDictionary["SelectedReportName"] = selectedReportName;
        }

        /// <summary>
        /// Refresh command that when fired will update the relative timestamps on the modeling results this node has yielded.
        /// </summary>
        public ICommand RefreshCommand { get; private set; }

        /// <summary>
        /// Delete command that when fired will remove the selected modeling result from Studio.
        /// </summary>
        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// Launches the modeling wizard.
        /// </summary>
        public ICommand LaunchModelingWizardCommand { get; private set; }

        /// <summary>
        /// Displays the selected modeling report in the GP modeling result viewer.
        /// </summary>
        public ICommand ViewReportCommand { get; private set; }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Implements INotifyPropertyChanged.PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Triggers the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">the name of the data source property</param>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
