using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Gui.ViewModel;
using Unity;

namespace Obrotro.GroupPolicy.Gui.Views
{
    /// <summary>
    /// The policies of one scope (the container's unnamed Scope): the list, the selected policy's settings and filters,
    /// and the commands that create, edit, delete and save policies as templates. Host refreshes reload the scope.
    /// </summary>
    public sealed class ScopeView : UserControl
    {
        public ScopeView(IUnityContainer container)
        {
            var scope = container.Resolve<Scope>();
            var context = container.Resolve<IScopeContext>();
            var tasks = new PolicyTasks(container);
            // The details view model gets its own child container, so its IScopeSave and refresh
            // registrations stay out of the shared container.
            var details = DetailsFor(container, new ScopeSave(container, scope));
            var list = new ListBox { DisplayMemberPath = "LocalizedName", ItemsSource = scope.FilterSets, MinWidth = 200 };
            // The details follow the selection and get null when nothing is selected.
            list.SelectionChanged += (s, e) => details.FilterSet = list.SelectedItem as FilterSet;
            // Writability is read once, here. All commands are disabled together for a read-only
            // scope.
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4), IsEnabled = context.IsWritable };
            buttons.Children.Add(CommandButton("New", () => tasks.CreatePolicy()));
            buttons.Children.Add(CommandButton("Edit", () => { if (list.SelectedItem != null) tasks.EditPolicy((FilterSet)list.SelectedItem); }));
            // The scope is saved only when DeletePolicy returns true.
            buttons.Children.Add(CommandButton("Delete", () => { var f = list.SelectedItem as FilterSet; if (f != null && tasks.DeletePolicy(f)) scope.Save(); }));
            buttons.Children.Add(CommandButton("Save as template", () => { if (list.SelectedItem != null) tasks.SavePolicyAsTemplate((FilterSet)list.SelectedItem); }));
            // Each host refresh reloads this scope.
            container.Resolve<ActionBridge>().Refresh += (s, e) => scope.Refresh(true);

            // The settings list reads details.Settings through the binding, so it follows
            // whichever filter set the details currently hold.
            var settings = new ListBox { DataContext = details, DisplayMemberPath = "Definition.DisplayName" };
            settings.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Settings"));
            var panel = new DockPanel { Margin = new Thickness(4) };
            // DockPanel docks children in the order they were added, and the last child fills the
            // rest. The buttons span the top, the policy list sits left below them, and the
            // settings take the remaining space.
            DockPanel.SetDock(buttons, Dock.Top);
            DockPanel.SetDock(list, Dock.Left);
            panel.Children.Add(buttons);
            panel.Children.Add(list);
            panel.Children.Add(settings);
            HostResources.ApplyResourceDictionary(container, this);
            Content = panel;
        }

        internal static PolicyDetailsViewModel DetailsFor(IUnityContainer container, IScopeSave save)
        {
            // Only this child container holds these registrations, so each details view model gets
            // its own save target.
            var child = container.CreateChildContainer();
            child.RegisterInstance<IScopeSave>(save);
            child.RegisterInstance<IPolicyDetailsRefresh>(new NullPolicyDetailsRefresh());
            return child.Resolve<PolicyDetailsViewModel>();
        }

        internal static Button CommandButton(string text, System.Action action)
        {
            var button = new Button { Content = text, MinWidth = 70, Margin = new Thickness(0, 0, 4, 0) };
            // Exceptions from the action are not caught here.
            button.Click += (s, e) => action();
            return button;
        }
    }

    /// <summary>The computer and user policies side by side; a double click runs the host's action for that side.</summary>
    public sealed class SummaryView : UserControl
    {
        public SummaryView(IUnityContainer container)
        {
            var resources = container.Resolve<HostResources>();
            var grid = new System.Windows.Controls.Primitives.UniformGrid { Columns = 2 };
            // The named registrations "computerScope", "userScope", "computerDoubleClickAction"
            // and "userDoubleClickAction" have to exist under exactly these names.
            grid.Children.Add(Side(resources.ComputerPoliciesHeader, container.Resolve<Scope>("computerScope"), container.Resolve<System.Action>("computerDoubleClickAction")));
            grid.Children.Add(Side(resources.UserPoliciesHeader, container.Resolve<Scope>("userScope"), container.Resolve<System.Action>("userDoubleClickAction")));
            // Each host refresh reloads both scopes, resolved by name at refresh time.
            container.Resolve<ActionBridge>().Refresh += (s, e) =>
            {
                container.Resolve<Scope>("computerScope").Refresh(true);
                container.Resolve<Scope>("userScope").Refresh(true);
            };
            HostResources.ApplyResourceDictionary(container, this);
            Content = grid;
        }

        private static UIElement Side(string header, Scope scope, System.Action doubleClick)
        {
            var list = new ListBox { DisplayMemberPath = "LocalizedName", ItemsSource = scope.FilterSets };
            // A double click anywhere in the list runs the action, whatever is selected.
            list.MouseDoubleClick += (s, e) => doubleClick();
            var panel = new DockPanel { Margin = new Thickness(4) };
            var title = new TextBlock { Text = header, FontWeight = FontWeights.Bold };
            DockPanel.SetDock(title, Dock.Top);
            panel.Children.Add(title);
            panel.Children.Add(list);
            return panel;
        }
    }

    /// <summary>The templates: the list with its commands, and the comparison of templates and policies.</summary>
    public sealed class TemplatesView : UserControl
    {
        public TemplatesView(IUnityContainer container)
        {
            // The template view models get a child container with a refresh that does nothing, and
            // the parent container is left unchanged.
            var child = container.CreateChildContainer();
            child.RegisterInstance<IPolicyDetailsRefresh>(new NullPolicyDetailsRefresh());
            var listModel = child.Resolve<TemplatesListOnlyViewModel>();
            var compareModel = child.Resolve<TemplatesCompareOnlyViewModel>();

            var templates = new ListBox { DisplayMemberPath = "LocalizedName", DataContext = listModel.TemplatesListViewModel, MinWidth = 200 };
            templates.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Templates"));
            // TwoWay keeps the list selection and SelectedTemplate in step in both directions.
            // SelectedSettings on the same view model then fills the settings list.
            templates.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("SelectedTemplate") { Mode = BindingMode.TwoWay });
            var settings = new ListBox { DataContext = listModel.TemplatesListViewModel, DisplayMemberPath = "Definition.DisplayName" };
            settings.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("SelectedSettings"));
            var list = listModel.TemplatesListViewModel;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
            // Each button's enabled state comes from its command's CanExecute.
            foreach (var command in new[] { Tuple.Create("New policy", list.NewPolicyCommand), Tuple.Create("New template", list.NewTemplateCommand), Tuple.Create("Edit", list.EditTemplateCommand), Tuple.Create("Import", list.ImportTemplateCommand), Tuple.Create("Export", list.ExportTemplateCommand), Tuple.Create("Delete", list.DeleteTemplateCommand) })
            {
                buttons.Children.Add(new Button { Content = command.Item1, Command = command.Item2, MinWidth = 70, Margin = new Thickness(0, 0, 4, 0) });
            }
            var listPanel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            DockPanel.SetDock(templates, Dock.Left);
            listPanel.Children.Add(buttons);
            listPanel.Children.Add(templates);
            listPanel.Children.Add(settings);

            var compare = compareModel.TemplatesCompareViewModel;
            var items = new ListView { DataContext = compare };
            items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Items"));
            // Each comparison row shows the item's name, then one cell per column.
            items.ItemTemplate = CompareItemTemplate();
            var compareButtons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
            foreach (var command in new[] { Tuple.Create("Columns", compare.AddRemoveColumnsCommand), Tuple.Create("All settings", compare.ShowAllSettingsCommand), Tuple.Create("Common settings", compare.ShowCommonSettingsCommand) })
            {
                compareButtons.Children.Add(new Button { Content = command.Item1, Command = command.Item2, MinWidth = 70, Margin = new Thickness(0, 0, 4, 0) });
            }
            var comparePanel = new DockPanel();
            DockPanel.SetDock(compareButtons, Dock.Top);
            comparePanel.Children.Add(compareButtons);
            comparePanel.Children.Add(items);

            var tabs = new TabControl();
            tabs.Items.Add(new TabItem { Header = listModel.HeaderText, Content = listPanel });
            tabs.Items.Add(new TabItem { Header = Obrotro.GroupPolicy.Gui.Resources.Strings.TopNode_CompareTab, Content = comparePanel });
            HostResources.ApplyResourceDictionary(container, this);
            Content = tabs;
        }

        private static DataTemplate CompareItemTemplate()
        {
            var row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            name.SetValue(FrameworkElement.MinWidthProperty, 200.0);
            row.AppendChild(name);
            var cells = new FrameworkElementFactory(typeof(ItemsControl));
            cells.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ValueCells"));
            var cellsPanel = new FrameworkElementFactory(typeof(StackPanel));
            cellsPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            // Without this panel template the cells would stack vertically.
            cells.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(cellsPanel));
            cells.SetValue(ItemsControl.DisplayMemberPathProperty, "ValueString");
            row.AppendChild(cells);
            return new DataTemplate { VisualTree = row };
        }
    }

    /// <summary>The GPEdit/GPME extension's view: the policies of the group policy object and the templates.</summary>
    public sealed class ADScopeView : UserControl
    {
        public ADScopeView(IUnityContainer container)
        {
            var resources = container.Resolve<HostResources>();
            var tabs = new TabControl();
            // The scope view resolves from this container, so it shows the container's unnamed
            // Scope.
            tabs.Items.Add(new TabItem { Header = Obrotro.GroupPolicy.Gui.Resources.Strings.ADScopeNode_DisplayName, Content = container.Resolve<ScopeView>() });
            // The templates tab appears only when the host resources allow template functionality.
            if (resources.ShowTemplateFunctionality)
            {
                tabs.Items.Add(new TabItem { Header = resources.PolicyTemplateHeader, Content = container.Resolve<TemplatesView>() });
            }
            Content = tabs;
        }
    }

    /// <summary>The GPMC extension's root view: modeling runs are started from its action and listed as child nodes.</summary>
    public sealed class GpmcModelingView : UserControl
    {
        public GpmcModelingView(IUnityContainer container)
        {
            Content = new TextBlock
            {
                Margin = new Thickness(8),
                TextWrapping = TextWrapping.Wrap,
                Text = Obrotro.GroupPolicy.Gui.Resources.Strings.GpmcScopeNode_ModelingWizardActionDescription
            };
        }
    }

    /// <summary>The combined report of one modeling run.</summary>
    public sealed class GpmcModelingResultsView : UserControl
    {
        public GpmcModelingResultsView(IUnityContainer container)
        {
            var viewModel = container.Resolve<ModelingWizardViewModel>();
            Content = DialogLayout.Html(() => viewModel.ModelingHtmlResults);
        }
    }

    /// <summary>The computer and user reports of one modeling run, one above the other.</summary>
    public sealed class GpmcModelingSplitResultsView : UserControl
    {
        public GpmcModelingSplitResultsView(IUnityContainer container)
        {
            var viewModel = container.Resolve<ModelingWizardViewModel>();
            // Two equal rows, with the computer report on top.
            var grid = new System.Windows.Controls.Primitives.UniformGrid { Rows = 2 };
            grid.Children.Add(DialogLayout.Html(() => viewModel.ModelingHtmlComputerResults));
            grid.Children.Add(DialogLayout.Html(() => viewModel.ModelingHtmlUserResults));
            Content = grid;
        }
    }
}
