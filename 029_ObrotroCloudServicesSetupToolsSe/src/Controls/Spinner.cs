using System.Windows;
using System.Windows.Controls;
using Obrotro.Presentation.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Controls
{
    /// <summary>
    /// A busy indicator centred in its space: the presentation library's progress spinner.
    /// </summary>
    public class Spinner : ContentControl
    {
        public Spinner()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            Content = new ProgressSpinner { Width = 48, Height = 48 };
        }
    }
}
