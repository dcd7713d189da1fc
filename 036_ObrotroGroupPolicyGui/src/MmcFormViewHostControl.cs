namespace Obrotro.GroupPolicy.Gui {
    using System;
    using System.Diagnostics;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;

    using Obrotro.GroupPolicy.Gui.Resources;
    using Obrotro.GroupPolicy.Gui.Views;

    using Microsoft.ManagementConsole;
    using Unity;

    using UserControl = System.Windows.Forms.UserControl;

    /// <summary>
    /// A windows form user control used as a host for our WPF user controls.
    /// </summary>
    public class MmcFormViewHostControl : UserControl, IFormViewControl {
        /// <summary>
        /// A key used with the unity container to mark the user control to use within the host.
        /// </summary>
        public const string HostedUserControlTypeString = "HostedUserControlType";
        /// <summary>
        /// Static, so it is shared by every instance. Resolution from and registration into the
        /// containers are serialized across all views.
        /// </summary>
        private static readonly object _lock = new object();

        private ElementHost _elementHost;
        private Keys _lastKeyCode;
        private FormView _view;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="MmcFormViewHostControl"/> class.
        /// </summary>
        public MmcFormViewHostControl() {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the control and inserts the intended WPF user control into the 
        /// element host.
        /// </summary>
        /// <param name="view">
        /// The view that this control belongs to.
        /// </param>
        public void Initialize(FormView view) {
            Dock = DockStyle.Fill;

            _view = view;

            lock (_lock) {
                // The view description tag must be the IUnity container, or this cast throws.
                IUnityContainer container = (IUnityContainer)view.ViewDescriptionTag;
                // The container must hold a Type registered under this name. The WPF control is
                // then resolved as that type under the same name.
                var hostedWpfUserControlType = container.Resolve<Type>(HostedUserControlTypeString);
                var hostedWpfUserControl = (System.Windows.Controls.UserControl)container.Resolve(hostedWpfUserControlType, HostedUserControlTypeString);
                hostedWpfUserControl.Background = System.Windows.SystemColors.WindowBrush;
                hostedWpfUserControl.Foreground = System.Windows.SystemColors.WindowTextBrush;
                // NaN means auto size, so the WPF control stretches to fill the element host
                // instead of keeping a fixed size.
                hostedWpfUserControl.Height = Double.NaN;
                hostedWpfUserControl.Width = Double.NaN;
                _elementHost = new ElementHost();
                // Without this line of code the element host might not respect the background and foreground
                // properties specified in the wpf user control.
                _elementHost.PropertyMap.Clear();
                _elementHost.Dock = DockStyle.Fill;
                _elementHost.Child = hostedWpfUserControl;
                _elementHost.PreviewKeyDown += ElementHostPreviewKeyDown;
                Controls.Add(_elementHost);
                // Just nudge it a little. Prevents issues with opening the Actions menu before the user has
                // clicked the mouse anywhere on the Editor window.
                using (CreateGraphics()) { }
                // Registered only once the control is fully built, so later resolves of this type
                // return this instance. Another Initialize on the same container replaces it.
                container.RegisterInstance(this);
            }
        }

        /// <summary>
        /// This method forwards the SelectScopeNode method to the View object.
        /// </summary>
        /// <param name="scopeNode">
        /// A reference to the ScopeNode object for which to display the View linked with this control.
        /// </param>
        public void SelectScopeNode(ScopeNode scopeNode) {
            _view.SelectScopeNode(scopeNode);
        }

        /// <summary>
        /// Trys to move focus to another element. Taken from: 
        /// http://msdn.microsoft.com/en-us/library/ms752070.aspx
        /// </summary>
        /// <param name="directed">
        /// A value indicating whether the selection should be governed by the 
        /// <paramref name="forward"/> parameter.
        /// </param>
        /// <param name="forward">
        /// True if the next child should be selected; otherwise, false.
        /// </param>
        protected override void Select(bool directed, bool forward) {
            // Before Initialize there is nothing to move focus into, so selection is ignored.
            if (_elementHost == null) {
                return;
            }

            // Tab was pressed inside the WPF content and focus is now moving away. Passing the key
            // to ProcessDialogKey lets Windows Forms move on to the next control instead of
            // re-entering WPF.
            if (ActiveControl == _elementHost && directed
                && _lastKeyCode == Keys.Tab) {
                Trace.WriteLine("MmcFormViewHostControl: Focus leaving WPF");
                ProcessDialogKey(_lastKeyCode);
            }
            else {
                Trace.WriteLine("MmcFormViewHostControl: Focus entering WPF");
                base.Select(directed, forward);
            }

            // Cleared so a stale Tab cannot misdirect a later mouse click or programmatic focus
            // change.
            _lastKeyCode = Keys.None;
        }

        /// <summary>
        /// Records the last key pressed inside the hosted WPF content for Select to inspect.
        /// </summary>
        private void ElementHostPreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            if (_elementHost != null) {
                _lastKeyCode = e.KeyCode;
            }
        }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"><c>true</c> if managed resources should be disposed; otherwise, <c>false</c>.</param>
        protected override void Dispose(Boolean disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
        #endregion
    }
}
