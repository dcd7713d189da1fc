using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.ComponentModel;

using Unity;
using Obrotro.Collections;
using Obrotro.Presentation.Input;

using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;


namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class TemplatesListOnlyViewModel : INotifyPropertyChanged
    {
        #region Constructors
        public TemplatesListOnlyViewModel() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatesListOnlyViewModel"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        public TemplatesListOnlyViewModel(IUnityContainer container)
        {
            // Container must be assigned before any PropertyBag property is set, because
            // OnPropertyChanged resolves HostResources through it.
            Container = container;

            PropertyBag = new PropertyBag();
            // Bag-backed properties raise this class's PropertyChanged only through this relay.
            // That is also what lets OnPropertyChanged react to IsListView.
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

            IScopeContext policyEditorContext = container.Resolve<IScopeContext>();

            Scope = container.Resolve<TemplateScope>();
            // Under GPEdit the computer and user scopes are never resolved and stay null, which is
            // why RefreshCommand checks them.
            if (!policyEditorContext.IsRunningInGPEdit)
            {
                ComputerScope = container.Resolve<Scope>("computerScope");
                UserScope = container.Resolve<Scope>("userScope");
            }

            PolicyDetailsRefresh = container.Resolve<IPolicyDetailsRefresh>();
            HostResources hostResources = container.Resolve<HostResources>();

            ShowCommandBarAndHeader = !hostResources.IsRunningInStudio;
            HeaderText = hostResources.PolicyTemplateHeader;
            // Setting IsListView to true re-reads HeaderText from PolicyTemplateHeader in
            // OnPropertyChanged.
            IsListView = true;
            IsCompareView = false;

            // This must be set before InitializeCommands, which reads its commands into the host's
            // dictionary.
            TemplatesListViewModel = container.Resolve<TemplatesListViewModel>();

            InitializeCommands();

            // Refreshes triggered by the host go through RefreshCommand, so they follow the same
            // path as a refresh from the command bar.
            container.Resolve<ActionBridge>().Refresh += (s, e) => { RefreshCommand.Execute(null); };
            container.Resolve<IPolicyDetailsRefresh>().Refresh += delegate { };
        } // TemplatesListOnlyViewModel
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        /// <value>The container.</value>
        private IUnityContainer Container { get; set; }

        /// <summary>
        /// Gets or sets the property bag.
        /// </summary>
        /// <value>The property bag.</value>
        private PropertyBag PropertyBag { get; set; }

        /// <summary>
        /// Gets the scope.
        /// </summary>
        /// <value>The scope.</value>
        public TemplateScope Scope { get; private set; }

        /// <summary>
        /// Gets the computer scope.
        /// </summary>
        /// <value>The computer scope.</value>
        public Scope ComputerScope { get; private set; }

        /// <summary>
        /// Gets the user scope.
        /// </summary>
        /// <value>The user scope.</value>
        public Scope UserScope { get; private set; }

        /// <summary>
        /// Gets the policy details refresh manager.
        /// </summary>
        public IPolicyDetailsRefresh PolicyDetailsRefresh { get; private set; }

        public bool ShowCommandBarAndHeader { get; private set; }

        #endregion

        #region Commands Initialization...
        private void InitializeCommands()
        {
            // RefreshCommand is created before the studio check so that it exists in both hosting
            // modes. The ActionBridge handler depends on it.
            RefreshCommand = new RelayCommand(o =>
            {
                Scope.Refresh(true);
                if (ComputerScope != null)
                    ComputerScope.Refresh(true);
                if (UserScope != null)
                    UserScope.Refresh(true);
            });
            HostResources hr = Container.Resolve<HostResources>();

            // Outside the studio nothing is published. The view shows its own command bar instead.
            if (!hr.IsRunningInStudio)
                return;
            //Initialize all Commands for this template instance               
            if (hr.CommandDictionary == null)
                hr.CommandDictionary = new Dictionary<string, object>();

            // Entries are written with the indexer, so a later instance replaces existing keys
            // instead of throwing on duplicates.
            hr.CommandDictionary["NewPolicy_List"] = this.TemplatesListViewModel.NewPolicyCommand;
            hr.CommandDictionary["ImportTemplate_List"] = this.TemplatesListViewModel.ImportTemplateCommand;
            hr.CommandDictionary["DeleteTemplate_List"] = this.TemplatesListViewModel.DeleteTemplateCommand;
            hr.CommandDictionary["ExportTemplate_List"] = this.TemplatesListViewModel.ExportTemplateCommand;

            hr.CommandDictionary["NewTemplate"] = this.TemplatesListViewModel.NewTemplateCommand;
            hr.CommandDictionary["EditTemplate"] = this.TemplatesListViewModel.EditTemplateCommand;
            // A delegate is stored so the studio reads the name at call time. SelectedTemplate is
            // only dereferenced when ZeroPoliciesSelected is false; otherwise the name is empty.
            Func<string> templateName = () => this.TemplatesListViewModel.ZeroPoliciesSelected
                                                     ? String.Empty
                                                     : this.TemplatesListViewModel.SelectedTemplate.LocalizedName;
            hr.CommandDictionary["SelectedTemplateName"] = templateName;
        }
        private static void RunGarbageCollector()
        {
            GC.Collect(50, GCCollectionMode.Forced);
            GC.Collect(50, GCCollectionMode.Forced);
        }
        public ICommand RefreshCommand { get; private set; }
        #endregion


        /// <summary>
        /// Gets or sets the templates list view model.
        /// </summary>
        /// <value>The templates list view model.</value>
        public TemplatesListViewModel TemplatesListViewModel
        {
            get { return PropertyBag.Get<TemplatesListViewModel>("TemplatesListViewModel"); }
            set { PropertyBag.Set<TemplatesListViewModel>("TemplatesListViewModel", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the templates are in list or compare view
        /// </summary>
        /// <value><c>true</c> if in list view; otherwise, <c>false</c> for compare view.</value>
        public bool IsListView
        {
            get { return PropertyBag.Get<bool>("IsListView"); }
            set { PropertyBag.Set<bool>("IsListView", value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the templates are in list or compare view
        /// </summary>
        /// <value><c>true</c> if in compare view; otherwise, <c>false</c> for list view.</value>
        public bool IsCompareView
        {
            get { return PropertyBag.Get<bool>("IsCompareView"); }
            set { PropertyBag.Set<bool>("IsCompareView", value); }
        }

        /// <summary>
        /// Gets the header text to display in the header, for when we are installed in
        /// console without the studio.
        /// </summary>
        public string HeaderText
        {
            get { return PropertyBag.Get<string>("HeaderText"); }
            private set { PropertyBag.Set<string>("HeaderText", value); }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Switching back to list view restores the header. Setting HeaderText re-enters this
            // method with "HeaderText", which does not match this branch.
            if (name == "IsListView" && IsListView)
            {
                var hr = Container.Resolve<HostResources>();
                HeaderText = hr.PolicyTemplateHeader;
            }
            var pch = PropertyChanged;
            if (pch != null)
                pch(this, new PropertyChangedEventArgs(name));
        } // OnPropertyChanged
        #endregion
    } // class TemplatesListOnlyViewModel
}
