using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// Base of the setup windows. Its data context is a <see cref="WindowViewModel"/>: the window closes when the view model
    /// asks, tells the view model when it is closing, and, when its XAML declares no content, shows the view model itself
    /// through the data templates of <see cref="AppThemeResourceDictionary"/>.
    /// </summary>
    public class WindowBase : Window
    {
        public WindowBase()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SizeToContent = SizeToContent.WidthAndHeight;
            SetBinding(TitleProperty, new Binding("Title"));
            DataContextChanged += OnDataContextChanged;
            Closing += OnClosing;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is WindowViewModel oldViewModel)
            {
                oldViewModel.CloseRequested -= OnCloseRequested;
            }

            if (e.NewValue is WindowViewModel newViewModel)
            {
                newViewModel.CloseRequested += OnCloseRequested;
            }

            if (Content == null || ReferenceEquals(Content, e.OldValue))
            {
                Content = e.NewValue;
            }
        }

        private void OnCloseRequested(object sender, System.EventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(Close));
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            (DataContext as WindowViewModel)?.NotifyViewClosing(e);
        }
    }
}
