using System;

namespace Obrotro.Cmp
{
    /// <summary>
    /// The CMP.NET SDK with its WPF extensions. Create one at application startup, on the UI thread: it initialises
    /// AutoWindowLayout, which then sizes the windows that opt in to the session's viewport, and its DpiScaling is the
    /// binding source of the windows that enable AutoWindowLayout.DpiScalingEnabled.
    /// </summary>
    public class CmpWpfApi : CmpApi
    {
        private readonly DpiScaling dpiScaling;

        public CmpWpfApi()
        {
            this.dpiScaling = new DpiScaling(this.Display);
            AutoWindowLayout.Initalise(this);
        }

        public CmpWpfApi(int processId)
            : base(processId)
        {
            this.dpiScaling = new DpiScaling(this.Display);
            AutoWindowLayout.Initalise(this);
        }

        /// <summary>
        /// Gets the scaling factors that bring WPF's 96 dpi layout to the client display's dpi.
        /// </summary>
        public DpiScaling DpiScaling
        {
            get { return this.dpiScaling; }
        }
    }
}
