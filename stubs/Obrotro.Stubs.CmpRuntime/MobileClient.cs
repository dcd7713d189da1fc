// Stand-in for the mobile client device behind the CMP runtime (see CmpRuntime.cs): its state, as the SDK reads and
// sets it through the runtime, and the user's actions on it, which the runtime reports as events. Capabilities are the
// (capability id, key id) table the client advertises; a key it does not advertise is not found. Ids and enum values
// are the runtime's numbers (CMP_CAP_ID, CMP_BUTTON_ID, CMP_ORIENTATION_POSITION, ...).
using System;
using System.Collections.Generic;
using Obrotro.Cmp;
using Obrotro.Cmp.Interop;

namespace Obrotro.Stubs.CmpRuntime
{
    /// <summary>
    /// A simulated mobile client device.
    /// </summary>
    public sealed class MobileClient
    {
        private readonly Dictionary<long, object> capabilities = new Dictionary<long, object>();
        private readonly Dictionary<int, bool> boolProperties = new Dictionary<int, bool>();
        private readonly Dictionary<int, string> stringProperties = new Dictionary<int, string>();
        private readonly Dictionary<CMP_BUTTON_ID, CMP_BUTTON_TARGET> buttonTargets = new Dictionary<CMP_BUTTON_ID, CMP_BUTTON_TARGET>();
        private readonly List<string> sentMessages = new List<string>();
        private readonly List<string> phoneCalls = new List<string>();
        private readonly List<string> notifications = new List<string>();

        public MobileClient(int pixelWidth, int pixelHeight)
        {
            this.PixelWidth = pixelWidth;
            this.PixelHeight = pixelHeight;
            this.ColorDepth = 32;
            this.DeviceOrientation = (int)CMP_ORIENTATION_POSITION.CMP_ORIENTATION_PORTRAIT;
            this.AppOrientation = this.DeviceOrientation;
            this.SupportedOrientations = SupportedOrientations.All;
            this.ScrollMode = (int)CMP_SCROLL_MODE.CMP_SCROLLMODE_PAN;
            this.ZoomFactor = 100;
            this.ServerViewport = new CMP_DISPLAY_RECT { Right = pixelWidth, Bottom = pixelHeight };
            this.ClientViewport = this.ServerViewport;
            foreach (CMP_BUTTON_ID button in Enum.GetValues(typeof(CMP_BUTTON_ID)))
            {
                this.buttonTargets[button] = CMP_BUTTON_TARGET.CMP_BUTTON_TARGET_CLIENT;
            }
        }

        public int PixelWidth { get; set; }

        public int PixelHeight { get; set; }

        public short ColorDepth { get; set; }

        public int PixelsPerInch { get; set; }

        public int HorizontalPixelsPerInch { get; set; }

        public int VerticalPixelsPerInch { get; set; }

        public int WidthMilliInches { get; set; }

        public int HeightMilliInches { get; set; }

        /// <summary>
        /// Gets the orientation of the device (a CMP_ORIENTATION_POSITION).
        /// </summary>
        public int DeviceOrientation { get; private set; }

        /// <summary>
        /// Gets the orientation the application is shown in: the device's, unless the application locked it.
        /// </summary>
        public int AppOrientation { get; private set; }

        public bool OrientationLocked { get; private set; }

        public SupportedOrientations SupportedOrientations { get; internal set; }

        public int ScrollMode { get; internal set; }

        public short ZoomFactor { get; internal set; }

        /// <summary>
        /// Gets whether the client's on-screen controls (the toolbar) are enabled.
        /// </summary>
        public bool ControlsEnabled { get; internal set; }

        /// <summary>
        /// Gets or sets the picture the camera takes, or null for a device without a camera.
        /// </summary>
        public byte[] CameraImage { get; set; }

        /// <summary>
        /// Gets or sets the recording the microphone captures, or null for a device without one.
        /// </summary>
        public byte[] MicrophoneRecording { get; set; }

        /// <summary>
        /// Gets or sets the recording the video camera captures, or null for a device without one.
        /// </summary>
        public byte[] VideoRecording { get; set; }

        /// <summary>
        /// Gets the text messages the device was asked to send, as "number: text".
        /// </summary>
        public IList<string> SentMessages
        {
            get { lock (this.Sync) { return this.sentMessages.ToArray(); } }
        }

        /// <summary>
        /// Gets the numbers the device was asked to call.
        /// </summary>
        public IList<string> PhoneCalls
        {
            get { lock (this.Sync) { return this.phoneCalls.ToArray(); } }
        }

        /// <summary>
        /// Gets the texts the device notified the user of.
        /// </summary>
        public IList<string> Notifications
        {
            get { lock (this.Sync) { return this.notifications.ToArray(); } }
        }

        internal CmpRuntime Runtime { get; set; }

        internal CMP_DISPLAY_RECT ServerViewport { get; set; }

        internal CMP_DISPLAY_RECT ClientViewport { get; set; }

        internal CMP_KEYBOARD_STATE Keyboard { get; set; }

        internal Dictionary<int, Picker> Pickers { get; } = new Dictionary<int, Picker>();

        // The files of the pictures taken (by picture id) and of the captures (by capture id).
        internal Dictionary<long, string> Pictures { get; } = new Dictionary<long, string>();

        internal Dictionary<long, string> Captures { get; } = new Dictionary<long, string>();

        internal object Sync
        {
            get { return this.Runtime != null ? this.Runtime.Sync : this; }
        }

        /// <summary>
        /// Advertises a capability key with its value (bool or a number).
        /// </summary>
        public void SetCapability(int capabilityId, int keyId, object value)
        {
            lock (this.Sync)
            {
                this.capabilities[CapabilityKey(capabilityId, keyId)] = value;
            }
        }

        public void SetDeviceProperty(int propertyId, bool value)
        {
            lock (this.Sync)
            {
                this.boolProperties[propertyId] = value;
            }
        }

        public void SetDeviceProperty(int propertyId, string value)
        {
            lock (this.Sync)
            {
                this.stringProperties[propertyId] = value;
            }
        }

        /// <summary>
        /// The user presses a hardware button (a CMP_BUTTON_ID). Only a button aimed at the host reaches the session.
        /// </summary>
        public void PressButton(int buttonId)
        {
            CMP_BUTTON_ID button = (CMP_BUTTON_ID)buttonId;
            lock (this.Sync)
            {
                if (!this.buttonTargets.TryGetValue(button, out CMP_BUTTON_TARGET target) || target != CMP_BUTTON_TARGET.CMP_BUTTON_TARGET_HOST)
                {
                    return;
                }
            }

            this.Raise(sink => sink.ButtonPressed(button));
        }

        /// <summary>
        /// The user turns the device (to a CMP_ORIENTATION_POSITION). The application turns with it unless it locked its
        /// orientation or does not support the new one.
        /// </summary>
        public void Rotate(int orientation)
        {
            CMP_ORIENTATION_POSITION device = (CMP_ORIENTATION_POSITION)orientation;
            CMP_ORIENTATION_POSITION app;
            short flags;
            lock (this.Sync)
            {
                this.DeviceOrientation = orientation;
                if (!this.OrientationLocked && IsSupported(this.SupportedOrientations, device))
                {
                    this.AppOrientation = orientation;
                }

                app = (CMP_ORIENTATION_POSITION)this.AppOrientation;
                flags = this.OrientationFlags;
            }

            this.Raise(sink => sink.OrientationChanged(0, device, app, flags));
        }

        /// <summary>
        /// The user pans the session: the server viewport moves to the origin, keeping its size.
        /// </summary>
        public void Pan(int left, int top)
        {
            lock (this.Sync)
            {
                this.MoveViewportOrigin(left, top);
            }

            this.Raise(sink => sink.ViewportOriginChanged(0, left, top));
        }

        /// <summary>
        /// The user zooms the session (a factor in percent): the server viewport, the part of the session shown in the
        /// client viewport, grows or shrinks around its origin.
        /// </summary>
        public void Zoom(short zoomFactor)
        {
            if (zoomFactor <= 0)
            {
                throw new ArgumentOutOfRangeException("zoomFactor");
            }

            lock (this.Sync)
            {
                this.ZoomFactor = zoomFactor;
                CMP_DISPLAY_RECT client = this.ClientViewport;
                CMP_DISPLAY_RECT server = this.ServerViewport;
                server.Right = server.Left + ((client.Right - client.Left) * 100 / zoomFactor);
                server.Bottom = server.Top + ((client.Bottom - client.Top) * 100 / zoomFactor);
                this.ServerViewport = server;
            }

            this.RaiseViewportChanged();
        }

        /// <summary>
        /// The user picks an item of a picker that is shown; the picker closes.
        /// </summary>
        public void SelectPickerItem(int controlId, int index)
        {
            lock (this.Sync)
            {
                if (!this.Pickers.TryGetValue(controlId, out Picker picker) || index < 0 || index >= picker.Items.Length)
                {
                    throw new ArgumentException("No picker " + controlId + " with an item " + index + " is shown.");
                }

                this.Pickers.Remove(controlId);
            }

            this.Raise(sink => sink.PickerControlStateChanged(controlId, Picker.Selected | Picker.Closed, 0, (short)index));
        }

        /// <summary>
        /// The user dismisses a picker without picking an item.
        /// </summary>
        public void ClosePicker(int controlId)
        {
            Picker picker;
            lock (this.Sync)
            {
                if (!this.Pickers.TryGetValue(controlId, out picker))
                {
                    throw new ArgumentException("No picker " + controlId + " is shown.");
                }

                this.Pickers.Remove(controlId);
            }

            this.Raise(sink => sink.PickerControlStateChanged(controlId, Picker.Closed, 0, (short)picker.SelectedIndex));
        }

        internal short OrientationFlags
        {
            // Bit 1: the application's orientation is locked.
            get { return (short)(this.OrientationLocked ? 1 : 0); }
        }

        internal static bool IsSupported(SupportedOrientations supported, CMP_ORIENTATION_POSITION position)
        {
            switch (position)
            {
                case CMP_ORIENTATION_POSITION.CMP_ORIENTATION_PORTRAIT:
                    return (supported & SupportedOrientations.PortraitUp) != 0;
                case CMP_ORIENTATION_POSITION.CMP_ORIENTATION_PORTRAIT_UPSIDE_DOWN:
                    return (supported & SupportedOrientations.PortraitDown) != 0;
                case CMP_ORIENTATION_POSITION.CMP_ORIENTATION_LANDSCAPE_LEFT:
                    return (supported & SupportedOrientations.LandscapeLeft) != 0;
                case CMP_ORIENTATION_POSITION.CMP_ORIENTATION_LANDSCAPE_RIGHT:
                    return (supported & SupportedOrientations.LandscapeRight) != 0;
                default:
                    return false;
            }
        }

        internal void LockOrientation(CMP_ORIENTATION_POSITION position)
        {
            this.OrientationLocked = true;
            this.AppOrientation = (int)position;
        }

        internal void UnlockOrientation()
        {
            this.OrientationLocked = false;
            if (IsSupported(this.SupportedOrientations, (CMP_ORIENTATION_POSITION)this.DeviceOrientation))
            {
                this.AppOrientation = this.DeviceOrientation;
            }
        }

        internal void MoveViewportOrigin(int left, int top)
        {
            CMP_DISPLAY_RECT server = this.ServerViewport;
            server.Right = left + (server.Right - server.Left);
            server.Bottom = top + (server.Bottom - server.Top);
            server.Left = left;
            server.Top = top;
            this.ServerViewport = server;
        }

        internal bool TryGetButtonTarget(CMP_BUTTON_ID button, out CMP_BUTTON_TARGET target)
        {
            return this.buttonTargets.TryGetValue(button, out target);
        }

        internal void SetButtonTarget(CMP_BUTTON_ID button, CMP_BUTTON_TARGET target)
        {
            this.buttonTargets[button] = target;
        }

        internal bool TryGetCapability(int capabilityId, int keyId, out object value)
        {
            return this.capabilities.TryGetValue(CapabilityKey(capabilityId, keyId), out value);
        }

        internal bool TryGetProperty(int propertyId, out bool value)
        {
            return this.boolProperties.TryGetValue(propertyId, out value);
        }

        internal bool TryGetProperty(int propertyId, out string value)
        {
            return this.stringProperties.TryGetValue(propertyId, out value);
        }

        internal void RecordMessage(string number, string text)
        {
            this.sentMessages.Add(number + ": " + text);
        }

        internal void RecordCall(string number)
        {
            this.phoneCalls.Add(number);
        }

        internal void RecordNotification(string text)
        {
            this.notifications.Add(text);
        }

        internal void RaiseViewportChanged()
        {
            short zoom;
            CMP_DISPLAY_RECT server;
            CMP_DISPLAY_RECT client;
            lock (this.Sync)
            {
                zoom = this.ZoomFactor;
                server = this.ServerViewport;
                client = this.ClientViewport;
            }

            // Zoom factor, server viewport and client viewport are all carried (ViewportInfo's flags 1, 2 and 4).
            this.Raise(sink => sink.ViewportChanged(0, 7, zoom, server.Left, server.Top, server.Right, server.Bottom,
                client.Left, client.Top, client.Right, client.Bottom));
        }

        internal void Raise(Action<ICMPEvents> raise)
        {
            CmpRuntime runtime = this.Runtime;
            if (runtime != null)
            {
                runtime.Raise(raise);
            }
        }

        private static long CapabilityKey(int capabilityId, int keyId)
        {
            return ((long)capabilityId << 32) | (uint)keyId;
        }

        /// <summary>
        /// A picker list shown on the device.
        /// </summary>
        internal sealed class Picker
        {
            // The picker state flags of the PickerControlStateChanged event.
            internal const short Visible = 1;
            internal const short Selected = 2;
            internal const short Closed = 4;

            public Picker(string[] items, int selectedIndex, string title)
            {
                this.Items = items;
                this.SelectedIndex = selectedIndex;
                this.Title = title;
            }

            public string[] Items { get; private set; }

            public int SelectedIndex { get; private set; }

            public string Title { get; private set; }
        }
    }
}
