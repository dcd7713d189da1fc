using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Gui.ViewModel;
using Unity;

namespace Obrotro.GroupPolicy.Gui.Views.EditControls
{
    /// <summary>
    /// The edit control of the evidence filter elements: the value compared with the evidence and a comment. A new
    /// element of the kind being added (FilterElementEditorSetup) is created here.
    /// </summary>
    public sealed class EvidenceFilterEditControl : UserControl, IFilterEdit
    {
        private IFilter _filter;

        public EvidenceFilterEditControl(IUnityContainer container)
        {
            var setup = container.Resolve<FilterElementEditorSetup>();
            // The setup registered in the container decides which kind of filter is created. The
            // setter below then builds the editor around it.
            Filter = setup.FilterAttribute.CreateFilter();
        }

        public IFilter Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                // The "Value" and "Comment" bindings resolve against the filter through
                // DataContext. Assigning a new filter rebuilds the whole panel.
                DataContext = value;
                var panel = new StackPanel();
                panel.Children.Add(new TextBlock { Text = "Value" });
                var text = new TextBox();
                // The value is written on every keystroke. An exception thrown while setting it
                // shows as a validation error instead of escaping the binding.
                text.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, ValidatesOnExceptions = true });
                panel.Children.Add(text);
                panel.Children.Add(new TextBlock { Text = "Comment", Margin = new Thickness(0, 6, 0, 0) });
                var comment = new TextBox();
                // The comment keeps the TextBox default trigger, so it is written when the box
                // loses focus.
                comment.SetBinding(TextBox.TextProperty, new Binding("Comment") { Mode = BindingMode.TwoWay });
                panel.Children.Add(comment);
                Content = panel;
            }
        }
    }

    /// <summary>The edit control of a setting's value.</summary>
    public sealed class SettingValueEditControl : UserControl
    {
        public SettingValueEditControl(SettingValue value)
        {
            DataContext = value;
            var text = new TextBox();
            // The value is written back on every keystroke.
            text.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Content = text;
        }
    }
}
