using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Obrotro.Cmp.Interop;
using Obrotro.Cmp.Properties;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Describe a picker control.
    /// </summary>
    /// <remarks>
    /// Instances of this object represent picker controls and must be created 
    /// by a call to <see cref="PickerControl.CreateNewPicker"/>. Set client properties of the picker control
    /// including size, location, contents and title then call 
    /// <see cref="PickerControl.BeginShowPicker"/> to show the picker to the user.
    /// 
    /// When an item is selected from this picker then the <see cref="ItemSelected"/> 
    /// event is fired with info about the selected item. Once the picker
    /// should no longer be shown (either because this was the exit flag
    /// passed to <see cref="PickerControl.BeginShowPicker"/> or the client has called 
    /// <see cref="PickerControl.EndHidePicker"/>) the <see cref="PickerClosed"/> event is fired
    /// if there is no error else the <see cref="PickerError"/> event is fired.
    /// 
    /// Instances of this object are obtained from PickerControl.CreateNewPicker
    /// and are unique to the ICA session. Do not use this object or
    /// the sequence of operations that show/hide picker controls from a
    /// user's Windows session.  
    /// 
    /// Thread safety:
    /// An instance of this object is guaranteed to be safe for multithreaded operations
    /// but in some cases is subject to external locks if thread safety is required.
    /// The external locking requirements are documented here in the thread safety notes.
    /// 
    /// Item enumeration:
    /// The Items property is subject to concurrent access rules.
    /// If thread safety is required then the consumer of this API must supply suitable
    /// external locks. 
    /// 
    /// </remarks>
    public class Picker
    {
        /// <summary>
        /// These are the bits of pickerFlags as read by Notify. For example, 6 is Selected together
        /// with Closed.
        /// </summary>
        [Flags]
        enum PickerStates
        {
            None = 0,
            Visible = 1,
            Selected = 2,
            Closed = 4
        }

        /// <summary>
        /// The pickers to be shown.
        /// </summary>
        private readonly string[] items;

        /// <summary>
        /// Indicates whether this object has been sent to the client yet as part
        /// of showing a picker.
        /// </summary>
        private bool haveShownPicker;

        /// <summary>
        /// Cached title to display for picker.
        /// </summary>
        private string title;

        /// <summary>
        /// The SDK instance that created this object and owns it.
        /// </summary>
        private readonly CmpApi sdkParent;

        /// <summary>
        /// Event invoked when picker selection is made.
        /// </summary>
        public event EventHandler<PickerItemSelectedArgs> ItemSelected;

        /// <summary>
        /// Event invoked when picker is completely closed.
        /// </summary>
        public event EventHandler PickerClosed;

        /// <summary>
        /// Event invoked when there is an error with Picker Control API.
        /// </summary>
        public event EventHandler<PickerErrorArgs> PickerError;

        /// <summary>
        /// Cached value for currently selected item
        /// </summary>
        private int selectedItem = -1; // Default to NULL i.e. not selected

        /// <summary>
        /// Cached value for the layout to apply to the picker
        /// </summary>
        private Rect layout = default(Rect);

        /// <summary>
        /// Variable for a lock to make shared state thread-safe
        /// </summary>
        private object stateLock = new object();

        /// <summary>
        /// Create a picker control instance and populate with specified items.
        /// </summary>
        /// <remarks>This constructor must not be used, instead this object 
        /// should be created by calling <see cref="PickerControl.CreateNewPicker"/> 
        /// with the required item list.</remarks>
        private Picker() { throw new NotSupportedException(); }

        /// <summary>
        /// Set new picker with specified items.
        /// Private constructor because this object should be created by the SDK object
        /// where the caller can implement weak references. 
        /// </summary>
        /// <param name="sdkRoot">SDK object</param>
        /// <param name="pickerItems">Items to add to new PickerControl object.</param>
        /// <exception cref="ArgumentNullException">Required parameter null</exception>
        internal Picker(CmpApi sdkRoot, IEnumerable<string> pickerItems)
        {
            if (pickerItems == null)
            {
                throw new ArgumentNullException("pickerItems");
            }
            if (sdkRoot == null)
            {
                throw new ArgumentNullException("sdkRoot");
            }

            this.sdkParent = sdkRoot;

            // PickerControl uses this Id as its dictionary key, and the COM show and hide calls
            // use it as the control ID.
            this.Id = sdkRoot.IdGenerator.Generate();
            // ToArray takes a snapshot, so later changes to the caller's sequence never reach the
            // picker. An empty sequence gives a picker with zero items.
            this.items = pickerItems.ToArray();
        }

        /// <summary>
        /// Clone this by copying across all the properties.
        /// </summary>
        /// <returns>Newly created picker</returns>
        public Picker Clone()
        {
            // Going through CreateNewPicker gives the copy a new Id, a cleared shown flag and its
            // own registration. Event handlers are not copied.
            Picker newPicker = this.sdkParent.Picker.CreateNewPicker(items);
            newPicker.PickerTitle = this.PickerTitle;
            // Both pickers hold the same items, so the range check in the setter keeps the copied
            // index unchanged.
            newPicker.SelectedItemIndex = this.SelectedItemIndex;
            newPicker.PickerLayout = this.PickerLayout;

            return newPicker;
        }

        /// <summary>
        /// Indicates whether this picker has already been shown to the client at least once.
        /// A picker must not be shown more than once and a caller may not assign properties
        /// to a picker after it has been shown since those property do not get conveyed
        /// to the client application. Creating a new picker with CreateNewPicker will result
        /// in a reset of this value.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Property is set internally by SDK only not by external callers of its own accord.")]
        public bool HasPickerBeenShown
        {
            get
            {
                bool result;
                lock (stateLock)
                {
                    result = this.haveShownPicker;
                }
                return result;
            }

            internal set
            {
                lock (stateLock)
                {
                    // Only true is ever stored, so once a picker has been shown, assigning false
                    // has no effect.
                    if (value)
                    {
                        haveShownPicker = value;
                    }
                }
            }
        }

        /// <summary>
        /// The list of items being managed by this picker.
        /// </summary>
        /// <remarks>This property returns a read only collection</remarks>
        public IEnumerable<string> Items
        {
            get
            {
                // Returns the backing array itself; enumeration sees the same array that is sent
                // to the client.
                return this.items;
            }
        }

        /// <summary>
        /// Number of items in the picker item list.
        /// </summary>
        public int ItemCount
        {
            get
            {
                return this.items.Length;
            }
        }

        /// <summary>
        /// The title to display on the picker.
        /// </summary>
        /// <remarks>Whether this value is actually displayed depends first on the capabililities 
        /// advertised by the client - see <see cref="PickerControl.CanSetPickerTitle"/></remarks>
        public string PickerTitle
        {
            get
            {
                string result;
                lock (stateLock)
                {
                    result = this.title;
                }
                return result;
            }

            set
            {
                lock (stateLock)
                {
                    this.title = value;
                }
            }
        }

        /// <summary>
        /// The layout rect for the picker display.
        /// </summary>
        public Rect PickerLayout
        {
            get
            {
                Rect result;
                lock (stateLock)
                {
                    result = this.layout;
                }

                return result;
            }

            set
            {
                lock (stateLock)
                {
                    this.layout = value;
                }
            }
        }

        /// <summary>
        /// Get/set the index of the selected item.
        /// If -1 then this item (or no item) is the currently selected one
        /// and should have focus.
        /// If the index is out of range for the list of available items then
        /// a value of -1 will be substituted.
        /// </summary>
        public int SelectedItemIndex
        {
            get
            {
                int result;
                lock (stateLock)
                {
                    result = this.selectedItem;
                }
                return result;
            }

            set
            {
                lock (stateLock)
                {
                    // Values at or past the end become -1. For example, with 3 items, 2 is kept
                    // and 3 becomes -1.
                    if (value < this.items.Length)
                    {
                        this.selectedItem = value;
                    }
                    else
                    {
                        this.selectedItem = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Get the item at the selected index as returned by the SelectedItemIndex property
        /// or return null if no item is marked as selected or the index is out of range.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                string result;
                lock (stateLock)
                {
                    // Both bounds are checked here, so any stored index outside 0 to Length-1
                    // yields null instead of throwing.
                    if (-1 < this.selectedItem && this.selectedItem < this.items.Length)
                    {
                        result = this.items[this.selectedItem];
                    }
                    else
                    {
                        result = null;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Internal only - get the item list as an array.
        /// </summary>
        internal string[] PickerItems
        {
            get { return this.items; }
        }

        /// <summary>
        /// Internal only - return definition of layout rectangle that
        /// can be passed to CMP API.
        /// </summary>
        internal CMP_DISPLAY_RECT CmpLayoutRect
        {
            get
            {
                CMP_DISPLAY_RECT result;
                lock (stateLock)
                {
                    // The double coordinates are cast to int, which truncates toward zero: 10.7
                    // becomes 10 and -2.5 becomes -2. The default layout gives all zeros.
                    result = new CMP_DISPLAY_RECT()
                    {
                        Bottom = (int)this.layout.Bottom,
                        Left = (int)this.layout.Left,
                        Right = (int)this.layout.Right,
                        Top = (int)this.layout.Top
                    };
                }
                return result;
            }
        }

        /// <summary>
        /// Internal only - return an ID value to use to track this object.
        /// </summary>
        internal int Id { get; private set; }

        /// <summary>
        /// Notification callback for use with the SDK object.
        /// </summary>
        /// <param name="result">Return value from the last API call</param>
        /// <param name="pickerFlags">Flags for picker state</param>
        /// <param name="selectedItemIndex">Index of selected item</param>
        /// <returns>True if this object can be cleaned up now, else False</returns>
        internal bool Notify(int result, short pickerFlags, short selectedItemIndex)
        {
            /* Assume that this control is finished with because the COM object will be getting released because GC handling this object */
            bool cleanupComplete = true;

            // The method starts from true, so any notification other than exactly Visible lets
            // PickerControl drop this picker.
            if (CmpStatus.Succeeded(result))
            {
                // Exact match only. Flags of 3 (Visible and Selected) still raise ItemSelected but
                // return true, so later notifications for this Id are ignored.
                if (IsOnlyFlagSet(pickerFlags, PickerStates.Visible))
                {
                    cleanupComplete = false;
                }

                if (IsFlagSet(pickerFlags, PickerStates.Selected))
                {
                    // The index goes through the setter first, so the event arguments carry
                    // range-checked values. An index at or past the item count becomes -1 with a
                    // null SelectedItem.
                    this.SelectedItemIndex = selectedItemIndex;
                    // The arguments are captured now, so handlers see this notification's
                    // selection even if the index changes before the dispatch runs.
                    PickerItemSelectedArgs args = new PickerItemSelectedArgs()
                    {
                        SelectedItem = this.SelectedItem,
                        SelectedItemIndex = this.SelectedItemIndex
                    };
                        
                    // Raised through the external dispatcher because Notify is called while
                    // PickerControl holds its lock.
                    sdkParent.BeginExternalDispatch(() => EventExtensions.Raise(ItemSelected, this, args));                    
                }

                // When Selected and Closed arrive together, both events are queued, with
                // ItemSelected first.
                if (IsFlagSet(pickerFlags, PickerStates.Closed))
                {
                    sdkParent.BeginExternalDispatch(() => EventExtensions.Raise(this.PickerClosed, this, EventArgs.Empty));
                }
            }
            else
            {
                // A failed result raises only PickerError. The flags are ignored, and the true
                // return removes the picker.
                sdkParent.BeginExternalDispatch(() => EventExtensions.Raise(this.PickerError, this, new PickerErrorArgs { Error = new CmpStatus(result) }));
            }

            return cleanupComplete;
        }

        private static bool IsFlagSet(short source, PickerStates target)
        {
            // Every bit of target must be present. For example, source 6 with target Selected (2)
            // gives 6 & 2 = 2, which is true.
            return (((int)source) & ((int)target)) == (int)target;
        }

        private static bool IsOnlyFlagSet(short source, PickerStates target)
        {
            // Plain equality, so any extra bit makes this false. For example, 3 is not "only
            // Visible".
            return ((int)source) == ((int)target);
        }
    }

    /// <summary>
    /// Describes error conditions associated with <see cref="Picker"/> objects.
    /// </summary>
    public class PickerErrorArgs : EventArgs
    {
        /// <summary>
        /// Receiver error code
        /// </summary>
        public CmpStatus Error { get; internal set; }
    }

    /// <summary>
    /// Describes attributes of a <see cref="Picker"/> item that has been selected.
    /// </summary>
    public class PickerItemSelectedArgs : EventArgs
    {
        /// <summary>
        /// Picker item at given index
        /// </summary>
        public string SelectedItem { get; internal set; }

        /// <summary>
        /// Index of selected item.
        /// </summary>
        public int SelectedItemIndex { get; internal set; }
    }
}
