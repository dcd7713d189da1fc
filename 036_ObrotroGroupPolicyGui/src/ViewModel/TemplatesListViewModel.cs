using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Obrotro.Collections;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Gui.Views;
using Obrotro.Presentation.Input;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// The list of templates with the selected one's settings, and the commands on it: new policy, new template,
    /// edit, import, export and delete.
    /// </summary>
    public sealed class TemplatesListViewModel : INotifyPropertyChanged
    {
        private readonly TemplateCommands _commands;

        public TemplatesListViewModel(IUnityContainer container)
        {
            Container = container;
            PropertyBag = new PropertyBag();
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            Scope = TemplateManager.LoadTemplates();
            _commands = new TemplateCommands(container, () => SelectedTemplate);
            NewTemplateCommand = new RelayCommand(o => OpenEditor(PolicyEditorMode.NewTemplateFromTemplate), o => SelectedTemplate != null);
            EditTemplateCommand = new RelayCommand(o => OpenEditor(PolicyEditorMode.EditTemplate), o => SelectedTemplate != null && !SelectedTemplate.ReadOnly);
        }

        private IUnityContainer Container { get; }

        private PropertyBag PropertyBag { get; }

        public TemplateScope Scope { get; }

        public IList<Template> Templates
        {
            get { return Scope.Templates.OrderBy(t => t.LocalizedName).ToList(); }
        }

        public Template SelectedTemplate
        {
            get { return PropertyBag.Get<Template>("SelectedTemplate"); }
            set
            {
                PropertyBag.Set("SelectedTemplate", value);
                OnPropertyChanged("ZeroPoliciesSelected");
                OnPropertyChanged("SelectedSettings");
            }
        }

        public bool ZeroPoliciesSelected
        {
            get { return SelectedTemplate == null; }
        }

        /// <summary>The configured settings of the selected template.</summary>
        public IList<SettingViewModel> SelectedSettings
        {
            get
            {
                return SelectedTemplate == null
                    ? new List<SettingViewModel>()
                    : SelectedTemplate.Settings.Values.Where(s => s.Configured).Select(s => new SettingViewModel(s)).ToList();
            }
        }

        public ICommand NewPolicyCommand => _commands.NewPolicyCommand;

        public ICommand ImportTemplateCommand => _commands.ImportTemplateCommand;

        public ICommand ExportTemplateCommand => _commands.ExportTemplateCommand;

        public ICommand DeleteTemplateCommand => _commands.DeleteTemplateCommand;

        public ICommand NewTemplateCommand { get; }

        public ICommand EditTemplateCommand { get; }

        private void OpenEditor(PolicyEditorMode mode)
        {
            using (var child = Container.CreateChildContainer())
            {
                child.RegisterInstance<IScope>(Scope);
                child.RegisterInstance(new PolicyEditorSetup { Mode = mode, FilterSet = SelectedTemplate });
                if (child.Resolve<IDialogHost>().ShowDialog(child.Resolve<PolicyEditorDialog>()))
                {
                    OnPropertyChanged("Templates");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
