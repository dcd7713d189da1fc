using System;
using System.ComponentModel;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Scaling factors from WPF's 96 dpi device-independent units to the dpi of the client display, so that content
    /// scaled by them keeps its physical size on the device. Both are 1 while the client's dpi is unknown. They follow
    /// the display state that the SDK reports when a session connects and when the client's display settings change.
    /// </summary>
    public class DpiScaling : INotifyPropertyChanged
    {
        private const double WpfDpi = 96.0;

        private double scalingFactorX = 1.0;
        private double scalingFactorY = 1.0;

        internal DpiScaling(Display display)
        {
            if (display == null)
            {
                throw new ArgumentNullException("display");
            }

            display.DisplayStateChanged += this.Display_DisplayStateChanged;
            this.Update(display.CapabilitiesDisplayState);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double ScalingFactorX
        {
            get { return this.scalingFactorX; }
        }

        public double ScalingFactorY
        {
            get { return this.scalingFactorY; }
        }

        private void Display_DisplayStateChanged(object sender, DisplayStateChangedArgs e)
        {
            this.Update(e.NewState);
        }

        private void Update(DisplayState state)
        {
            Dpi dpi = state != null ? state.Dpi : null;
            double x = (dpi != null && dpi.X > 0) ? dpi.X / WpfDpi : 1.0;
            double y = (dpi != null && dpi.Y > 0) ? dpi.Y / WpfDpi : 1.0;

            if (x != this.scalingFactorX)
            {
                this.scalingFactorX = x;
                this.OnPropertyChanged("ScalingFactorX");
            }

            if (y != this.scalingFactorY)
            {
                this.scalingFactorY = y;
                this.OnPropertyChanged("ScalingFactorY");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
