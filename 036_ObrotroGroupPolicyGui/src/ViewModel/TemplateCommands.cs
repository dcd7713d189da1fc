/*
 * The selection is read through the delegate on every CanExecute and Execute, so the commands
 * follow the owning view's current choice. New policy opens the policy editor in a child container
 * that holds the target scope and a setup in NewPolicyFromTemplate mode. Import, export and delete
 * go through TemplateManager. Import and delete load the template store, change it and save it,
 * while export writes the selected template to a file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Gui.Views;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.Presentation.Input;
using Obrotro.Windows;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// The commands the template list and the template comparison share: a new policy from a template, and import,
    /// export and delete of templates (import and export use template files, the XML form of the policy documents).
    /// </summary>
    internal sealed class TemplateCommands
    {
        private readonly IUnityContainer _container;
        private readonly Func<FilterSetBase> _selected;

        public TemplateCommands(IUnityContainer container, Func<FilterSetBase> selected)
        {
            _container = container;
            _selected = selected;
            // A new policy needs a selection and a writable scope context, while import can always
            // run.
            NewPolicyCommand = new RelayCommand(o => NewPolicy(), o => _selected() != null && IsWritable);
            ImportTemplateCommand = new RelayCommand(o => Import());
            ExportTemplateCommand = new RelayCommand(o => Export(), o => _selected() is Template);
            // Export takes any template, but delete refuses read-only ones.
            DeleteTemplateCommand = new RelayCommand(o => Delete(), o => _selected() is Template && !((Template)_selected()).ReadOnly);
        }

        public ICommand NewPolicyCommand { get; }

        public ICommand ImportTemplateCommand { get; }

        public ICommand ExportTemplateCommand { get; }

        public ICommand DeleteTemplateCommand { get; }

        private bool IsWritable
        {
            get { return _container.Resolve<IScopeContext>().IsWritable; }
        }

        /// <summary>Opens the policy editor on a new policy from the selected template, in the scope of its phase.</summary>
        private void NewPolicy()
        {
            var template = _selected() as Template;
            if (template == null)
            {
                return;
            }
            // The child container keeps the scope and setup registrations to this dialog and is
            // disposed once ShowDialog returns.
            using (var child = _container.CreateChildContainer())
            {
                Scope scope;
                // Inside GPEdit a single Scope is registered; elsewhere the template's phase picks
                // the named scope. Example: a phase with the Machine flag, alone or together with
                // User, goes to computerScope, and User alone goes to userScope.
                if (_container.Resolve<IScopeContext>().IsRunningInGPEdit)
                {
                    scope = _container.Resolve<Scope>();
                }
                else
                {
                    scope = _container.Resolve<Scope>((template.Phase & Phase.Machine) != Phase.None ? "computerScope" : "userScope");
                }
                child.RegisterInstance<IScope>(scope);
                child.RegisterInstance(new PolicyEditorSetup { Mode = PolicyEditorMode.NewPolicyFromTemplate, FilterSet = template });
                child.Resolve<IDialogHost>().ShowDialog(child.Resolve<PolicyEditorDialog>());
            }
        }

        private void Import()
        {
            var dialog = new System.Windows.Forms.OpenFileDialog { Filter = "Policy templates (*.xml)|*.xml", Title = Strings.Main_MessageBoxCaption };
            if (!_container.Resolve<IDialogHost>().ShowDialog(dialog))
            {
                return;
            }
            // The store is loaded before the file is read and saved once, after every template in
            // the file has been handled.
            var scope = TemplateManager.LoadTemplates();
            using (var file = File.OpenRead(dialog.FileName))
            {
                foreach (var imported in TemplateManager.ReadTemplateFile(file))
                {
                    // Create calls AskCollision when the name is already taken. A null result is
                    // skipped, so nothing is described or committed for that entry.
                    var template = TemplateManager.Create(imported.Name, imported, existing => AskCollision(existing));
                    if (template != null)
                    {
                        template.Description = imported.Description;
                        template.Commit();
                    }
                }
            }
            scope.Save();
        }

        /// <summary>
        /// Maps the warning's answer to a collision action. Example: for a writable existing
        /// template, Yes replaces it, No imports under a new name, and Cancel or a closed box
        /// fails. For a read-only one, Yes renames and anything else fails, so Replace is never
        /// chosen for it.
        /// </summary>
        private CollisionAction AskCollision(Template existing)
        {
            var box = new CtxMessageBox
            {
                Caption = Strings.Main_MessageBoxCaption,
                Icon = CtxMessageBoxIcon.Warning,
                Text = existing.ReadOnly ? Strings.Templates_ImportCollisionReadOnlyMessage(existing.LocalizedName) : Strings.Templates_ImportCollisionMessage(existing.LocalizedName),
                Buttons = existing.ReadOnly ? CtxMessageBoxButton.YesNo : CtxMessageBoxButton.YesNoCancel
            };
            _container.Resolve<IDialogHost>().ShowDialog(box);
            if (existing.ReadOnly)
            {
                return box.Result == CtxMessageBoxResult.Yes ? CollisionAction.AutoRename : CollisionAction.Fail;
            }
            switch (box.Result)
            {
                case CtxMessageBoxResult.Yes:
                    return CollisionAction.Replace;
                case CtxMessageBoxResult.No:
                    return CollisionAction.AutoRename;
                default:
                    return CollisionAction.Fail;
            }
        }

        private void Export()
        {
            var template = _selected() as Template;
            // The suggested file name is the template name followed by .xml.
            var dialog = new System.Windows.Forms.SaveFileDialog { Filter = "Policy templates (*.xml)|*.xml", FileName = template.Name + ".xml" };
            if (!_container.Resolve<IDialogHost>().ShowDialog(dialog))
            {
                return;
            }
            // File.Create overwrites any existing file at the chosen path.
            using (var file = File.Create(dialog.FileName))
            {
                TemplateManager.WriteTemplateFile(file, template);
            }
        }

        private void Delete()
        {
            // CanExecute admits only a template that is not read-only.
            var template = (Template)_selected();
            var box = new CtxMessageBox
            {
                Caption = Strings.Main_MessageBoxCaption,
                Icon = CtxMessageBoxIcon.Warning,
                Text = Strings.Policies_DeletePolicyText(template.LocalizedName),
                Buttons = CtxMessageBoxButton.YesNo
            };
            if (!_container.Resolve<IDialogHost>().ShowDialog(box))
            {
                return;
            }
            // The removal happens only when the dialog reports true; the store is then loaded,
            // changed and saved.
            var scope = TemplateManager.LoadTemplates();
            scope.Templates.Remove(template);
            scope.Save();
        }
    }
}
