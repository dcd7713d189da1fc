/*
 * Code-behind for the error page view, where a button in the same StackPanel collapses or expands
 * an error's text block. When the button loads, it stays only if the first TextBlock beside it
 * wraps to more than two lines; otherwise it is disabled and hidden. A click toggles that
 * TextBlock between a height cap and unlimited height, and swaps the button caption between the
 * More and Less resources. The line count comes from a non-public TextBlock property, read by
 * reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ErrorPage
{
    /// <summary>
    /// Interaction logic for ErrorPageView.xaml
    /// </summary>
    public partial class ErrorPageView : UserControl
    {
        /// <summary>
        /// Compared against the exact runtime type name, so subclasses of TextBlock are not
        /// matched.
        /// </summary>
        private const string TextBlockClassName = "System.Windows.Controls.TextBlock";
        public ErrorPageView()
        {
            InitializeComponent();
        }

        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            foreach (var x in ((StackPanel) button.Parent).Children)
            {
                if (x.GetType().ToString() == TextBlockClassName)
                {
                    // Only the first TextBlock in the panel decides; with more than two lines the
                    // loop stops and the button stays visible.
                    if (GetLineCount((TextBlock)x) > 2) break;
                    button.IsEnabled = false;
                    button.Visibility = Visibility.Hidden;
                    return;
                }
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            foreach (var x in ((StackPanel)button.Parent).Children)
            {
                // The caption names the action to take: More expands the first TextBlock, and any
                // other caption collapses it.
                if (button.Content.Equals(Properties.Resources.More))
                {
                    if (x.GetType().ToString() == TextBlockClassName)
                    {
                        var textBlock = (TextBlock)x;
                        textBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                        textBlock.MaxHeight = double.PositiveInfinity;
                        button.Content = Properties.Resources.Less;
                        break;
                    }
                    continue;
                }

                if (x.GetType().ToString() == TextBlockClassName)
                {
                    var textBlock = (TextBlock)x;
                    textBlock.LineStackingStrategy = LineStackingStrategy.MaxHeight;
                    // Integer division makes the cap 40, applied with the MaxHeight line stacking
                    // strategy.
                    textBlock.MaxHeight = 80 / 2;
                    button.Content = Properties.Resources.More;
                    break;
                }
            }
        }

        private static int GetLineCount(TextBlock tb)
        {
            return (int)GetPrivatePropertyInfo(typeof(TextBlock), "LineCount").GetValue(tb);
        }

        private static PropertyInfo GetPrivatePropertyInfo(Type type, string propertyName)
        {
            return type.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty)
                .FirstOrDefault(propInfo => propInfo.Name == propertyName);
        }
    }
}
