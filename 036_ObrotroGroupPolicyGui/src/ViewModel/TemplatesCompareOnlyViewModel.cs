/*
 * Hosts the template comparison view: it resolves the template scope from the Unity container, and
 * the computer and user scopes too when not running inside GPEdit, and holds a
 * TemplatesCompareViewModel that does the comparing. RefreshCommand refreshes each scope it holds
 * and runs whenever the ActionBridge raises Refresh. Inside Studio, the compare view model's
 * commands and a name getter are published into the host's shared command dictionary; elsewhere
 * this view shows its own command bar and header. Bindable state sits in a PropertyBag whose
 * changes are relayed as PropertyChanged.
 */
using System;
using System.Security.Principal;
using Obrotro.GroupPolicy.Filters;
using Unity;
using Obrotro.Presentation.Input;
using System.Collections.Generic;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.DataModel;
using System.ComponentModel;
using System.Windows.Input;
using Obrotro.Collections;
using System.Windows;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
	/// <summary>
	/// Represents the view model for comparing policy templates.
	/// </summary>
    public sealed class TemplatesCompareOnlyViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Leaves Container and PropertyBag null, so reading any PropertyBag-backed property on
		/// such an instance throws NullReferenceException.
		/// </summary>
		public TemplatesCompareOnlyViewModel()
		{
		}

		/// <summary>
		/// Initializes an instance of the TemplatesCompareOnlyViewModel class.
		/// </summary>
		/// <param name="container">The container in which the view model is registered.</param>
		public TemplatesCompareOnlyViewModel(IUnityContainer container)
		{
			Container = container;
			PropertyBag = new PropertyBag();

            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

			var context = Container.Resolve<IScopeContext>();
			Scope = Container.Resolve<TemplateScope>();

			// Inside GPEdit the computer and user scopes stay null, which is why RefreshCommand
			// checks them before use.
			if (!context.IsRunningInGPEdit)
			{
				ComputerScope = Container.Resolve<Scope>("computerScope");
				UserScope = Container.Resolve<Scope>("userScope");
			}

			PolicyDetailsRefresh = Container.Resolve<IPolicyDetailsRefresh>();
			var hostResources = Container.Resolve<HostResources>();

			ShowCommandBarAndHeader = !hostResources.IsRunningInStudio;
			HeaderText = hostResources.PolicyTemplateHeader;
			IsListView = false;
			IsCompareView = true;

            // Must be set before InitializeCommands, which reads its commands when publishing them
            // to Studio.
            TemplatesCompareViewModel = Container.Resolve<TemplatesCompareViewModel>();

			InitializeCommands();

			// Refresh requests from the host go through RefreshCommand, so the host and the
			// command do the same work.
			Container.Resolve<ActionBridge>().Refresh +=
				(s, e) => RefreshCommand.Execute(null);

			Container.Resolve<IPolicyDetailsRefresh>().Refresh +=
				(s, e) => { return; };
		}

		private IUnityContainer Container { get; set; }
		private PropertyBag PropertyBag { get; set; }
		public TemplateScope Scope { get; private set; }
		public Scope ComputerScope { get; private set; }
		public Scope UserScope { get; private set; }
		public IPolicyDetailsRefresh PolicyDetailsRefresh { get; private set; }
        public bool ShowCommandBarAndHeader { get; private set; }

		private void InitializeCommands()
		{
			RefreshCommand = new RelayCommand(o =>
			{
				Scope.Refresh(true);
				if (ComputerScope != null) ComputerScope.Refresh(true);
				if (UserScope != null) UserScope.Refresh(true);
			});

			var r = Container.Resolve<HostResources>();

			// Outside Studio only RefreshCommand is created and nothing is published.
			if (!r.IsRunningInStudio)
			{
				return;
			}

			// The shared dictionary is created on first use, and entries are written by key, so a
			// later instance replaces these commands with its own.
			if (r.CommandDictionary == null)
			{
				r.CommandDictionary = new Dictionary<string, object>();
			}

            r.CommandDictionary["NewPolicy_Compare"] = TemplatesCompareViewModel.NewPolicyCommand;
            r.CommandDictionary["ImportTemplate_Compare"] = TemplatesCompareViewModel.ImportTemplateCommand;
            r.CommandDictionary["DeleteTemplate_Compare"] = TemplatesCompareViewModel.DeleteTemplateCommand;
            r.CommandDictionary["ExportTemplate_Compare"] = TemplatesCompareViewModel.ExportTemplateCommand;
            r.CommandDictionary["AddRemoveColumns"] = TemplatesCompareViewModel.AddRemoveColumnsCommand;
            r.CommandDictionary["ShowAllSettings"] = TemplatesCompareViewModel.ShowAllSettingsCommand;
            r.CommandDictionary["ShowCommonSettings"] = TemplatesCompareViewModel.ShowCommonSettingsCommand;

            // A delegate is stored rather than a string so the host gets the name of whichever
            // filter set is selected when it calls, or an empty string when none is.
            Func<string> getFilterSetName = () =>
            {
                return TemplatesCompareViewModel.SelectedFilterSet == null ? string.Empty : TemplatesCompareViewModel.SelectedFilterSet.LocalizedName;
            };
            r.CommandDictionary["SelectedFilterSetName"] = getFilterSetName;
		}

		private static void RunGarbageCollector()
		{
			GC.Collect(50, GCCollectionMode.Forced);
			GC.Collect(50, GCCollectionMode.Forced);
		}

		public ICommand RefreshCommand { get; private set; }
        public TemplatesCompareViewModel TemplatesCompareViewModel
        {
            get { return PropertyBag.Get<TemplatesCompareViewModel>("TemplatesCompareViewModel"); }
            set { PropertyBag.Set("TemplatesCompareViewModel", value); }
        }

        public bool IsListView
        {
            get { return PropertyBag.Get<bool>("IsListView"); }
            set { PropertyBag.Set("IsListView", value); }
        }

        public bool IsCompareView
        {
            get { return PropertyBag.Get<bool>("IsCompareView"); }
            set { PropertyBag.Set("IsCompareView", value); }
        }

        public string HeaderText
        {
            get { return PropertyBag.Get<String>("HeaderText"); }
            private set { PropertyBag.Set("HeaderText", value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
	}
}
