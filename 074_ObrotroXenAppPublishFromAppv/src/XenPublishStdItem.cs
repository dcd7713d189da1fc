/*
 * Holds one set of nullable publishing options for a XenApp application and moves it between four
 * places: built-in defaults, a per-user registry key, rows of controls in a WPF ListBox, and a
 * NewXAApplicationByName command object. A null property means the option is not applied, and both
 * SaveToRegistry and ApplyStandardItems skip nulls. The options can be filled by
 * InitializeDefaultValues or InitializeFromRegistry, drawn as rows by CreateXPSIGraphics, read
 * back from the edited rows by PullFromDisplay, then saved or copied onto the command. The row
 * builders and PullFromDisplay share a fixed three-column row layout and the exact option-name
 * strings, and the three width fields are rescaled in place whenever the rows are rebuilt.
 */
using System;
using System.Linq;

using System.Windows.Controls;
using Microsoft.Win32;

using Obrotro.XenApp.Sdk;
using Obrotro.XenApp.Commands;

using System.Windows;

namespace Obrotro.XenApp.PublishFromAppv
{
    /// <summary>
    /// Every option here is nullable. Null means the setting should be left alone and a value means
    /// it should be set. PullFromDisplay writes null for each row whose Apply box is cleared, and
    /// the save and apply methods then leave that option out entirely.
    /// </summary>
    public class XenPublishStdItem
    {
        // These values are the same as in PowerShell (Publish-XAApplication and Actual-XAApplication)
        public bool? Enabled { get; set; }
        public bool? AddToClientDesktop { get; set; }
        public bool? AddToClientStartMenu { get; set; }
        public bool? AnonymousConnectionsAllowed { get; set; }
        public bool? AudioRequired { get; set; }
        /// <summary>
        /// The property has the same name as its enum type, so code in this class reaches the enum
        /// members through the Commands or full namespace prefix, as in
        /// Commands.ColorDepth.Colors32Bit.
        /// </summary>
        public ColorDepth? ColorDepth { get; set; }
        public bool? ConnectionsThroughAccessGatewayAllowed { get; set; }        
        public CpuPriorityLevel? CpuPriorityLevel { get; set; }        
        public bool? EncryptionRequired { get; set; }        
        public EncryptionLevel? EncryptionLevel { get; set; }        
        public bool? HideWhenDisabled { get; set; }
        /// <summary>
        /// The only integer option. SaveToRegistry passes it as an int, which the registry stores
        /// as a number. InitializeFromRegistry reads it back with Convert.ToInt32, and the display
        /// shows it as editable text.
        /// </summary>
        public int? InstanceLimit { get; set; }
        public bool? LoadBalancingApplicationCheckEnabled { get; set; }
        public bool? MaximizedOnStartup { get; set; }
        public bool? MultipleInstancesPerUserAllowed { get; set; }
        public bool? OfflineAccessAllowed { get; set; }
        public bool? OtherConnectionsAllowed { get; set; }
        public bool? PreLaunch { get; set; }
        public bool? RunAsLeastPrivilegedUser { get; set; }
        public bool? SkipPassThru { get; set; }
        public bool? SslConnectionEnabled { get; set; }
        /// <summary>
        /// The only reference-type option. The display row and ApplyStandardItems treat an empty
        /// string the same as null, but SaveToRegistry still writes an empty string because it only
        /// checks for null.
        /// </summary>
        public string StartMenuFolder { get; set; }
        public bool? TitleBarHidden { get; set; }
        public bool? WaitOnPrinterCreation { get; set; }        

        // These values are helpers for display widths
        private double w1 = 60.0;
        /// <summary>
        /// Together with w1 these start at 60, 230 and 300, a total of 590. CreateXPSIGraphics uses
        /// them as proportions and then overwrites them with pixel widths, so after one call they
        /// hold the widths used for the last list drawn, not these starting values.
        /// </summary>
        private double w2 = 230.0;
        private double w3 = 300.0;

        /// <summary>
        /// Leaves every option null. Nothing is applied or saved until one of the initialize
        /// methods or PullFromDisplay fills the properties.
        /// </summary>
        public XenPublishStdItem()
        { }

        /// <summary>
        /// Sets twelve of the options to fixed starting values and leaves the rest as they are,
        /// which is null on a fresh instance. Because it overwrites these twelve unconditionally,
        /// calling it after InitializeFromRegistry replaces any loaded values for them, while
        /// calling it before lets loaded values override it.
        /// </summary>
        public void InitializeDefaultValues()
        {
            // Initialize the publishing parameters
            this.Enabled = true;
            this.AddToClientDesktop = false;
            this.AddToClientStartMenu = true;
            this.AnonymousConnectionsAllowed = false;
            this.AudioRequired = false;            //(not set by PowerShell)        
            this.ColorDepth = Commands.ColorDepth.Colors32Bit;            
            this.ConnectionsThroughAccessGatewayAllowed = true;    //(not set by PowerShell)        
            this.CpuPriorityLevel = Commands.CpuPriorityLevel.Normal;
            this.EncryptionRequired = false;        //(not set by PowerShell)        
            this.EncryptionLevel = Commands.EncryptionLevel.Bits128;        
            this.HideWhenDisabled = true;
            // An empty string is not null, so SaveToRegistry still writes it. However,
            // CreateXPSILineString shows this row with Apply cleared and ApplyStandardItems skips
            // it, so by default no start menu folder is applied.
            this.StartMenuFolder = "";        
        }

        /// <summary>
        /// Loads options from the per-user CommonSettings key over whatever the instance already
        /// holds. It returns true when that key exists and holds at least one value, even if every
        /// individual value later fails to convert. If the key or its parent is missing, it returns
        /// false and no property changes. Registry values that are absent leave their property
        /// untouched, so defaults set beforehand survive.
        /// </summary>
        public bool InitializeFromRegistry()
        {
            bool retVal = false;
            // The parent key is checked first. When it does not exist, the settings key cannot
            // exist either, so the method falls straight through to return false.
            RegistryKey reg = Registry.CurrentUser.OpenSubKey(@"Software\LorroTia");
            if (reg != null)
            {
                // The settings path is built from the product-name resource, the same way
                // SaveToRegistry builds it, so both methods read and write the same key.
                RegistryKey reg2 = Registry.CurrentUser.OpenSubKey(@"Software\LorroTia\" + Properties.Resources.ProductName + @"\CommonSettings");
                if (reg2 != null)
                {
                    string[] names = reg2.GetValueNames();

                    // The result depends only on the presence of value names, not on whether any
                    // of them convert successfully.
                    if (names.Count() > 0)
                    {
                        retVal = true;
                    }

                    // Dispatch is by value name, so the order of values in the key does not matter
                    // and unrecognized names are ignored. Each value has its own try block. A bad
                    // value such as the text "yes" for a bool, which Convert.ToBoolean rejects, is
                    // skipped without changing its property, and loading continues with the next
                    // name.
                    foreach (string name in names)
                    {
                        try
                        {
                            switch (name)
                            {
                                case "Enabled":
                                    this.Enabled = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "AddToClientDesktop":
                                    this.AddToClientDesktop = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "AddToClientStartMenu":
                                    this.AddToClientStartMenu = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "AnonymousConnectionsAllowed":
                                    this.AnonymousConnectionsAllowed = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "AudioRequired":
                                    this.AudioRequired = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "ColorDepth":
                                    // Enum options are matched by their member name as text.
                                    // SaveToRegistry stores them this way because the registry
                                    // writes a boxed enum as its name string. Text matching no
                                    // case, such as "Colors24Bit", leaves the property unchanged.
                                    string temp = Convert.ToString(reg2.GetValue(name));
                                    switch (temp)
                                    {
                                        case "Unknown": ColorDepth = Commands.ColorDepth.Unknown; break;
                                        case "Colors8Bit": ColorDepth = Commands.ColorDepth.Colors8Bit; break;
                                        case "Colors16Bit": ColorDepth = Commands.ColorDepth.Colors16Bit; break;
                                        case "Colors32Bit": ColorDepth = Commands.ColorDepth.Colors32Bit; break;
                                    }
                                    break;
                                case "ConnectionsThroughAccessGatewayAllowed":
                                    this.ConnectionsThroughAccessGatewayAllowed = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "CpuPriorityLevel":
                                    // The temp variable declared in the ColorDepth case is reused
                                    // here, since all cases of a switch share one scope.
                                    temp = Convert.ToString(reg2.GetValue(name));
                                    switch (temp)
                                    {
                                        case "Unknown": this.CpuPriorityLevel = Commands.CpuPriorityLevel.Unknown; break;
                                        case "High": this.CpuPriorityLevel = Commands.CpuPriorityLevel.High; break;
                                        case "AboveNormal": this.CpuPriorityLevel = Commands.CpuPriorityLevel.AboveNormal; break;
                                        case "Normal": this.CpuPriorityLevel = Commands.CpuPriorityLevel.Normal; break;
                                        case "BelowNormal": this.CpuPriorityLevel = Commands.CpuPriorityLevel.BelowNormal; break;
                                        case "Low": this.CpuPriorityLevel = Commands.CpuPriorityLevel.Low; break;
                                    }
                                    break;
                                case "EncryptionRequired":
                                    this.EncryptionRequired = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "EncryptionLevel":
                                    temp = Convert.ToString(reg2.GetValue(name));
                                    switch (temp)
                                    {
                                        case "Unknown": this.EncryptionLevel = Commands.EncryptionLevel.Unknown; break;
                                        case "Basic": this.EncryptionLevel = Commands.EncryptionLevel.Basic; break;
                                        case "Bits40": this.EncryptionLevel = Commands.EncryptionLevel.Bits40; break;
                                        case "Bits56": this.EncryptionLevel = Commands.EncryptionLevel.Bits56; break;
                                        case "Bits128": this.EncryptionLevel = Commands.EncryptionLevel.Bits128; break;
                                        case "LogOn": this.EncryptionLevel = Commands.EncryptionLevel.LogOn; break;
                                    }
                                    break;
                                case "HideWhenDisabled":
                                    this.HideWhenDisabled = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "InstanceLimit":
                                    // Convert.ToInt32 accepts either a stored number or numeric
                                    // text. For example, a DWORD of 5 or the string "5" both give
                                    // 5, while non-numeric text throws and is skipped by the
                                    // catch.
                                    this.InstanceLimit = Convert.ToInt32(reg2.GetValue(name)); break;
                                case "LoadBalancingApplicationCheckEnabled":
                                    this.LoadBalancingApplicationCheckEnabled = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "MaximizedOnStartup":
                                    this.MaximizedOnStartup = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "MultipleInstancesPerUserAllowed":
                                    this.MultipleInstancesPerUserAllowed = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "OfflineAccessAllowed":
                                    this.OfflineAccessAllowed = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "OtherConnectionsAllowed":
                                    this.OtherConnectionsAllowed = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "PreLaunch":
                                    this.PreLaunch = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "RunAsLeastPrivilegedUser":
                                    this.RunAsLeastPrivilegedUser = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "SkipPassThru":
                                    this.SkipPassThru = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "SslConnectionEnabled":
                                    this.SslConnectionEnabled = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "StartMenuFolder":
                                    this.StartMenuFolder = Convert.ToString(reg2.GetValue(name)); break;
                                case "TitleBarHidden":
                                    this.TitleBarHidden = Convert.ToBoolean(reg2.GetValue(name)); break;
                                case "WaitOnPrinterCreation":
                                    this.WaitOnPrinterCreation = Convert.ToBoolean(reg2.GetValue(name)); break;
                            }
                        }
                        catch
                        { }
                    }
                }
            }


            return retVal;
        }

        /// <summary>
        /// Writes each non-null option under the per-user CommonSettings key, creating the key path
        /// if needed. It returns false only when HKCU\Software cannot be opened for writing, and
        /// true once all writes are done. Exceptions from SetValue are not caught here and reach
        /// the caller.
        /// </summary>
        public bool SaveToRegistry()
        {
            bool retVal = false;

            // All four keys are opened writable up front. Any that come back null are created
            // below, but only when Software itself opened.
            RegistryKey regSoftware = Registry.CurrentUser.OpenSubKey("Software", true);
            RegistryKey reg1 = Registry.CurrentUser.OpenSubKey(@"Software\LorroTia", true);
            RegistryKey reg2 = Registry.CurrentUser.OpenSubKey(@"Software\LorroTia\" + Obrotro.XenApp.PublishFromAppv.Properties.Resources.ProductName, true);
            RegistryKey reg3 = Registry.CurrentUser.OpenSubKey(@"Software\LorroTia\" + Obrotro.XenApp.PublishFromAppv.Properties.Resources.ProductName + @"\CommonSettings", true);

            // If Software cannot be opened for writing, nothing is created or written and the
            // method returns false.
            if (regSoftware != null)
            {
                // Missing levels are created from the top down. CreateSubKey returns the new key
                // already open for writing, and only reg3 is written to afterwards.
                if (reg1 == null)
                { reg1 = Registry.CurrentUser.CreateSubKey(@"Software\LorroTia"); }
                if (reg2 == null)
                { reg2 = Registry.CurrentUser.CreateSubKey(@"Software\LorroTia\" + Obrotro.XenApp.PublishFromAppv.Properties.Resources.ProductName); }
                if (reg3 == null)
                { reg3 = Registry.CurrentUser.CreateSubKey(@"Software\LorroTia\" + Obrotro.XenApp.PublishFromAppv.Properties.Resources.ProductName + @"\CommonSettings"); }

                // A null property is skipped, so any value already stored under its name stays in
                // the registry and the next load restores it. Bools are stored as the text True or
                // False and enums as member names, which are the forms InitializeFromRegistry
                // parses. InstanceLimit is stored as a number.
                if (reg3 != null)
                {
                    // Save all our values
                    if (this.Enabled != null)
                    { reg3.SetValue("Enabled", this.Enabled); }
                    if (this.AddToClientDesktop != null)
                    { reg3.SetValue("AddToClientDesktop", this.AddToClientDesktop); }
                    if (this.AddToClientStartMenu != null)
                    { reg3.SetValue("AddToClientStartMenu", this.AddToClientStartMenu); }
                    if (this.AnonymousConnectionsAllowed != null)
                    { reg3.SetValue("AnonymousConnectionsAllowed", this.AnonymousConnectionsAllowed); }
                    if (this.AudioRequired != null)
                    { reg3.SetValue("AudioRequired", this.AudioRequired); }
                    if (this.ColorDepth != null)
                    { reg3.SetValue("ColorDepth", this.ColorDepth); }
                    if (this.ConnectionsThroughAccessGatewayAllowed != null)
                    { reg3.SetValue("ConnectionsThroughAccessGatewayAllowed", this.ConnectionsThroughAccessGatewayAllowed); }
                    if (this.CpuPriorityLevel != null)
                    { reg3.SetValue("CpuPriorityLevel", this.CpuPriorityLevel); }
                    if (this.EncryptionRequired != null)
                    { reg3.SetValue("EncryptionRequired", this.EncryptionRequired); }
                    if (this.EncryptionLevel != null)
                    { reg3.SetValue("EncryptionLevel", this.EncryptionLevel); }
                    if (this.HideWhenDisabled != null)
                    { reg3.SetValue("HideWhenDisabled", this.HideWhenDisabled); }
                    if (this.InstanceLimit != null)
                    { reg3.SetValue("InstanceLimit", this.InstanceLimit); }
                    if (this.LoadBalancingApplicationCheckEnabled != null)
                    { reg3.SetValue("LoadBalancingApplicationCheckEnabled", this.LoadBalancingApplicationCheckEnabled); }
                    if (this.MaximizedOnStartup != null)
                    { reg3.SetValue("MaximizedOnStartup", this.MaximizedOnStartup); }
                    if (this.MultipleInstancesPerUserAllowed != null)
                    { reg3.SetValue("MultipleInstancesPerUserAllowed", this.MultipleInstancesPerUserAllowed); }
                    if (this.OfflineAccessAllowed != null)
                    { reg3.SetValue("OfflineAccessAllowed", this.OfflineAccessAllowed); }
                    if (this.OtherConnectionsAllowed != null)
                    { reg3.SetValue("OtherConnectionsAllowed", this.OtherConnectionsAllowed); }
                    if (this.PreLaunch != null)
                    { reg3.SetValue("PreLaunch", this.PreLaunch); }
                    if (this.RunAsLeastPrivilegedUser != null)
                    { reg3.SetValue("RunAsLeastPrivilegedUser", this.RunAsLeastPrivilegedUser); }
                    if (this.SkipPassThru != null)
                    { reg3.SetValue("SkipPassThru", this.SkipPassThru); }
                    if (this.SkipPassThru != null)
                    { reg3.SetValue("SkipPassThru", this.SkipPassThru); }
                    if (this.SslConnectionEnabled != null)
                    { reg3.SetValue("SslConnectionEnabled", this.SslConnectionEnabled); }
                    if (this.StartMenuFolder != null)
                    { reg3.SetValue("StartMenuFolder", this.StartMenuFolder); }
                    if (this.TitleBarHidden != null)
                    { reg3.SetValue("TitleBarHidden", this.TitleBarHidden); }
                    if (this.WaitOnPrinterCreation != null)
                    { reg3.SetValue("WaitOnPrinterCreation", this.WaitOnPrinterCreation); }

                    // Set only after every write completed without throwing.
                    retVal = true;
                }
            }


            return retVal;
        }

        /// <summary>
        /// Public entry point for drawing the options; it simply builds the rows in the given list.
        /// </summary>
        public void AddToDisplay(ListBox parentListBox)
        {
            CreateXPSIGraphics(parentListBox);            
        }

        /// <summary>
        /// Rebuilds the whole list: a header row, then one row per option in a fixed order. Every
        /// option row is a horizontal StackPanel whose Children[0] is the Apply CheckBox,
        /// Children[1] is a TextBlock with the option name, and Children[2] is the value control.
        /// PullFromDisplay depends on exactly these positions and names.
        /// </summary>
        public void CreateXPSIGraphics(ListBox parentListBox)
        {
            // Twenty pixels of the list width are held back. For example, an ActualWidth of 1200
            // gives 1180, which splits into 120, 460 and 600. Before layout, ActualWidth is 0, so
            // the width is -20 and the current widths are kept.
            double wid = parentListBox.ActualWidth - 20;
            if (wid > 200)
            {
                // The proportions come from the current widths. Scaling preserves the 60:230:300
                // ratio, so repeated calls keep the same split and only change the total.
                double per1 = w1 / (w1 + w2 + w3);
                double per2 = w2 / (w1 + w2 + w3);
                double per3 = w3 / (w1 + w2 + w3);

                w1 = per1 * wid;
                w2 = per2 * wid;
                w3 = per3 * wid;
            }


            // Clearing first means rebuilding the rows does not leave the old rows alongside the
            // new ones.
            parentListBox.Items.Clear();

            // Add our header
            parentListBox.Items.Add(CreateXPSILineHeader());
            // Now add our lines.
            parentListBox.Items.Add(CreateXPSILineBool("Enabled", this.Enabled));
            // The label text passed to each builder is what PullFromDisplay matches on, so it must
            // stay identical to the case labels there. The order of the rows themselves is never
            // used when reading back.
            parentListBox.Items.Add(CreateXPSILineBool("AddToClientDesktop", this.AddToClientDesktop));
            parentListBox.Items.Add(CreateXPSILineBool("AddToClientStartMenu", this.AddToClientStartMenu));
            parentListBox.Items.Add(CreateXPSILineBool("AnonymousConnectionsAllowed", this.AnonymousConnectionsAllowed));
            parentListBox.Items.Add(CreateXPSILineBool("AudioRequired", this.AudioRequired));
            // The enum options get list-style rows, InstanceLimit gets a text box, StartMenuFolder
            // gets a text row, and every other option gets a checkbox row.
            parentListBox.Items.Add(CreateXPSILineColorDepth("ColorDepth", this.ColorDepth));
            parentListBox.Items.Add(CreateXPSILineBool("ConnectionsThroughAccessGatewayAllowed", this.ConnectionsThroughAccessGatewayAllowed));
            parentListBox.Items.Add(CreateXPSILineCpuPriorityLevel("CpuPriorityLevel", this.CpuPriorityLevel));
            parentListBox.Items.Add(CreateXPSILineBool("EncryptionRequired", this.EncryptionRequired));
            parentListBox.Items.Add(CreateXPSILineEncryptionLevel("EncryptionLevel", this.EncryptionLevel));
            parentListBox.Items.Add(CreateXPSILineBool("HideWhenDisabled", this.HideWhenDisabled));
            parentListBox.Items.Add(CreateXPSILineInt("InstanceLimit", this.InstanceLimit));
            parentListBox.Items.Add(CreateXPSILineBool("LoadBalancingApplicationCheckEnabled", this.LoadBalancingApplicationCheckEnabled));
            parentListBox.Items.Add(CreateXPSILineBool("MaximizedOnStartup", this.MaximizedOnStartup));
            parentListBox.Items.Add(CreateXPSILineBool("MultipleInstancesPerUserAllowed", this.MultipleInstancesPerUserAllowed));
            parentListBox.Items.Add(CreateXPSILineBool("OfflineAccessAllowed", this.OfflineAccessAllowed));
            parentListBox.Items.Add(CreateXPSILineBool("OtherConnectionsAllowed", this.OtherConnectionsAllowed));
            parentListBox.Items.Add(CreateXPSILineBool("PreLaunch", this.PreLaunch));
            parentListBox.Items.Add(CreateXPSILineBool("RunAsLeastPrivilegedUser", this.RunAsLeastPrivilegedUser));
            parentListBox.Items.Add(CreateXPSILineBool("SkipPassThru", this.SkipPassThru));
            parentListBox.Items.Add(CreateXPSILineBool("SslConnectionEnabled", this.SslConnectionEnabled));
            parentListBox.Items.Add(CreateXPSILineString("StartMenuFolder", this.StartMenuFolder));
            parentListBox.Items.Add(CreateXPSILineBool("TitleBarHidden", this.TitleBarHidden));
            parentListBox.Items.Add(CreateXPSILineBool("WaitOnPrinterCreation", this.WaitOnPrinterCreation));
        }

        /// <summary>
        /// The header's first column is a TextBlock rather than a CheckBox. When PullFromDisplay
        /// reads this row, the cast fails, the row throws, and it is skipped.
        /// </summary>
        private StackPanel CreateXPSILineHeader()
        {
            // Create a new StackPanel for this line
            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

            // Column 1
            TextBlock tb1 = new TextBlock();
            tb1.Width = w1;
            tb1.FontSize = 10;
            tb1.FontWeight = FontWeights.Bold;
            tb1.Text = "Apply?";
            sp.Children.Add(tb1);

            // Column 2
            TextBlock tb2 = new TextBlock();
            tb2.Width = w2;
            tb2.FontSize = 10;
            tb2.FontWeight = FontWeights.Bold;
            tb2.Text = "Configuration Item";
            sp.Children.Add(tb2);

            // column 3
            TextBlock tb3 = new TextBlock();
            tb3.Width = w3;
            tb3.FontSize = 10;
            tb3.FontWeight = FontWeights.Bold;
            tb3.Text = "Value";
            sp.Children.Add(tb3);
            
            return sp;
        }

        /// <summary>
        /// Builds a row for a yes/no option. The Apply box is checked when the value is non-null,
        /// and the value box is checked only for true. So false shows Apply checked with the value
        /// unchecked, and null shows both unchecked.
        /// </summary>
        private StackPanel CreateXPSILineBool(string name, bool? value)
        {
            // Create a new StackPanel for this line
            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

            // Column 1
            System.Windows.Controls.CheckBox cb1 = new System.Windows.Controls.CheckBox();
            cb1.Width = w1;
            if (value != null)
            { cb1.IsChecked = true; }
            else
            { cb1.IsChecked = false; }
            sp.Children.Add(cb1);

            // Column 2
            TextBlock tb2 = new TextBlock();
            tb2.Width = w2;
            tb2.FontSize = 10;
            tb2.Text = name;
            sp.Children.Add(tb2);

            // column 3
            CheckBox cb2 = new CheckBox();

            // The value box gets no explicit width and sizes to its content. It stays unchecked
            // for both false and null.
            if (value != null)
            {
                if (value.Value.Equals(true))
                { cb2.IsChecked = true; }
            }

            sp.Children.Add(cb2);

            return sp;
        }

        /// <summary>
        /// Builds a row whose value column is a single-selection ListView of checkboxes, one per
        /// ColorDepth member in the order Unknown, Colors8Bit, Colors16Bit, Colors32Bit. These are
        /// indexes 0 to 3, which PullFromDisplay maps back to the enum.
        /// </summary>
        private StackPanel CreateXPSILineColorDepth(string name, ColorDepth? value)
        {
            // Create a new StackPanel for this line
            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

            // Column 1
            CheckBox cb1 = new CheckBox();
            cb1.Width = w1;
            if (value != null)
            { cb1.IsChecked = true; }
            else
            { cb1.IsChecked = false; }
            sp.Children.Add(cb1);

            // Column 2
            TextBlock tb2 = new TextBlock();
            tb2.Width = w2;
            tb2.FontSize = 10;
            tb2.Text = name;
            sp.Children.Add(tb2);

            // column 3
            Canvas cv = new Canvas();
            cv.Width = w3;
            // The ListView sits inside a Canvas, which is what PullFromDisplay expects to find in
            // Children[2].
            ListView lb = new ListView();
            lb.FontSize = 10;
            lb.Width = w3;
            lb.SelectionMode = System.Windows.Controls.SelectionMode.Single;
            CheckBox cb = new CheckBox();
            cb.Content = "Unknown";
            // Each box's Checked event runs TempCB_SelectionChanged. That handler unchecks the
            // sibling boxes and makes the checked box the selected item, so the boxes act as a
            // single choice tied to SelectedIndex, the value PullFromDisplay reads.
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "Colors8Bit";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "Colors16Bit";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "Colors32Bit";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);

            // Preselects the current value by index and checks its box. Checking the box raises
            // Checked, and the handler selects that same box again. When the value is null,
            // nothing is selected, SelectedIndex stays at -1, and the value reads back as null.
            if (value != null)
            {
                switch (value.Value)
                {
                    case Obrotro.XenApp.Commands.ColorDepth.Unknown:
                        lb.SelectedIndex = 0;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.ColorDepth.Colors8Bit:
                        lb.SelectedIndex = 1;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.ColorDepth.Colors16Bit:
                        lb.SelectedIndex = 2;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.ColorDepth.Colors32Bit:
                        lb.SelectedIndex = 3;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                }

            }
            cv.Children.Add(lb);
            // A Canvas does not size itself to its children, so an explicit height reserves room
            // for the list. Four items give 4 × 20 + 5 = 85.
            cv.Height = (lb.Items.Count * 20) + 5;
            
            sp.Children.Add(cv);

            return sp;
        }

        /// <summary>
        /// Same layout as the ColorDepth row, with six entries from Unknown at index 0 to Low at
        /// index 5. For example, Normal is index 3, and the canvas height is 6 × 20 + 5 = 125.
        /// </summary>
        private StackPanel CreateXPSILineCpuPriorityLevel(string name, CpuPriorityLevel? value)
        {
            // Create a new StackPanel for this line
            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

            // Column 1
            CheckBox cb1 = new CheckBox();
            cb1.Width = w1;
            if (value != null)
            { cb1.IsChecked = true; }
            else
            { cb1.IsChecked = false; }
            sp.Children.Add(cb1);

            // Column 2
            TextBlock tb2 = new TextBlock();
            tb2.Width = w2;
            tb2.FontSize = 10;
            tb2.Text = name;
            sp.Children.Add(tb2);

            // column 3
            Canvas cv = new Canvas();
            cv.Width = w3;
            ListView lb = new ListView();
            lb.FontSize = 10;
            lb.Width = w3;
            lb.SelectionMode = System.Windows.Controls.SelectionMode.Single;
            CheckBox cb = new CheckBox();
            cb.Content = "Unknown";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "High";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "AboveNormal";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "Normal";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "BelowNormal";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "Low";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            // The index set here for each member must match the index-to-member switch in
            // PullFromDisplay.
            if (value != null)
            {
                switch (value.Value)
                {
                    case Obrotro.XenApp.Commands.CpuPriorityLevel.Unknown:
                        lb.SelectedIndex = 0;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.CpuPriorityLevel.High:
                        lb.SelectedIndex = 1;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.CpuPriorityLevel.AboveNormal:
                        lb.SelectedIndex = 2;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.CpuPriorityLevel.Normal:
                        lb.SelectedIndex = 3;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.CpuPriorityLevel.BelowNormal:
                        lb.SelectedIndex = 4;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.CpuPriorityLevel.Low:
                        lb.SelectedIndex = 5;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                }

            }
            cv.Children.Add(lb);
            cv.Height = (lb.Items.Count * 20) + 5;
            sp.Children.Add(cv);

            return sp;
        }
        
        /// <summary>
        /// Same layout again for encryption, with six entries from Unknown at index 0 to LogOn at
        /// index 5. The default Bits128 is preselected at index 4.
        /// </summary>
        private StackPanel CreateXPSILineEncryptionLevel(string name, EncryptionLevel? value)
        {
            // Create a new StackPanel for this line
            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

            // Column 1
            CheckBox cb1 = new CheckBox();
            cb1.Width = w1;
            if (value != null)
            { cb1.IsChecked = true; }
            else
            { cb1.IsChecked = false; }
            sp.Children.Add(cb1);

            // Column 2
            TextBlock tb2 = new TextBlock();
            tb2.Width = w2;
            tb2.FontSize = 10;
            tb2.Text = name;
            sp.Children.Add(tb2);

            // column 3
            Canvas cv = new Canvas();
            cv.Width = w3;
            ListView lb = new ListView();
            lb.FontSize = 10;
            lb.Width = w3;
            lb.SelectionMode = System.Windows.Controls.SelectionMode.Single;
            CheckBox cb = new CheckBox();
            cb.Content = "Unknown";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "Basic";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "Bits40";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "Bits56";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "Bits128";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            cb = new CheckBox();
            cb.Content = "LogOn";
            cb.Checked += new RoutedEventHandler(TempCB_SelectionChanged);
            lb.Items.Add(cb);
            // A null value leaves the list with no selection, which PullFromDisplay turns back
            // into null.
            if (value != null)
            {
                switch (value.Value)
                {
                    case Obrotro.XenApp.Commands.EncryptionLevel.Unknown:
                        lb.SelectedIndex = 0;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.EncryptionLevel.Basic:
                        lb.SelectedIndex = 1;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.EncryptionLevel.Bits40:
                        lb.SelectedIndex = 2;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.EncryptionLevel.Bits56:
                        lb.SelectedIndex = 3;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.EncryptionLevel.Bits128:
                        lb.SelectedIndex = 4;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                    case Obrotro.XenApp.Commands.EncryptionLevel.LogOn:
                        lb.SelectedIndex = 5;
                        cb = (lb.Items[lb.SelectedIndex] as CheckBox);
                        cb.IsChecked = true;
                        break;
                }

            }
            cv.Children.Add(lb);
            cv.Height = (lb.Items.Count * 20) + 5;
            sp.Children.Add(cv);

            return sp;
        }

        /// <summary>
        /// Builds the InstanceLimit row. The value column is a TextBox fixed at 60 pixels rather
        /// than the scaled third width. A null value leaves the text empty, and empty text fails to
        /// convert when read back, which yields null.
        /// </summary>
        private StackPanel CreateXPSILineInt(string name, int? value)
        {
            // Create a new StackPanel for this line
            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

            // Column 1
            CheckBox cb1 = new CheckBox();
            cb1.Width = w1;
            if (value != null)
            { cb1.IsChecked = true; }
            else
            { cb1.IsChecked = false; }
            sp.Children.Add(cb1);

            // Column 2
            TextBlock tb2 = new TextBlock();
            tb2.Width = w2;
            tb2.FontSize = 10;
            tb2.Text = name;
            sp.Children.Add(tb2);

            TextBox txt = new TextBox();
            txt.FontSize = 10;
            txt.Width = 60;
            if (value != null)
            {
                txt.Text = value.Value.ToString();
            }

            sp.Children.Add(txt);

            return sp;
        }

        /// <summary>
        /// Builds a text row. Apply is checked only for non-empty text, so both null and an empty
        /// string show Apply cleared and an empty text box.
        /// </summary>
        private StackPanel CreateXPSILineString(string name, string value)
        {
            // Create a new StackPanel for this line
            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

            // Column 1
            CheckBox cb1 = new CheckBox();
            cb1.Width = w1;
            if (value != null && value.Length > 0)
            { cb1.IsChecked = true; }
            else
            { cb1.IsChecked = false; }
            sp.Children.Add(cb1);

            // Column 2
            TextBlock tb2 = new TextBlock();
            tb2.Width = w2;
            tb2.FontSize = 10;
            tb2.Text = name;
            sp.Children.Add(tb2);

            // column 3
            TextBox tb3 = new TextBox();
            tb3.FontSize = 10;
            tb3.Width = w3;
            if (value != null && value.Length > 0)
            {
                tb3.Text = value;
            }
            sp.Children.Add(tb3);

            return sp;
        }

        /// <summary>
        /// Makes the selected item of a ListView the only checked box: it unchecks every item, then
        /// checks the selection. The sender must be a ListView whose items are all CheckBoxes. With
        /// no selection, the last step throws, the exception is caught, and every box stays
        /// unchecked.
        /// </summary>
        public void TempLB_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListView lb = sender as System.Windows.Controls.ListView;

                foreach (object item in lb.Items)
                {
                    (item as System.Windows.Controls.CheckBox).IsChecked = false;
                }
                (lb.SelectedItem as System.Windows.Controls.CheckBox).IsChecked = true;

            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            
        }

        /// <summary>
        /// Handles the Checked event of a list checkbox. It finds the enclosing ListView through
        /// the box's Parent, unchecks every other item, and selects the checked box. Unchecking
        /// raises Unchecked rather than Checked, so this handler does not call itself. If Parent is
        /// not a ListView, the null reference is caught and nothing further changes.
        /// </summary>
        public void TempCB_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.CheckBox cb = sender as System.Windows.Controls.CheckBox;
                System.Windows.Controls.ListView lb = cb.Parent as System.Windows.Controls.ListView;

                foreach (System.Windows.Controls.CheckBox item in lb.Items)
                {
                    if (!item.Equals(cb))
                    { item.IsChecked = false; }
                }
                // Setting IsChecked to true on a box that is already checked raises no event, so
                // this step does not recurse.
                cb.IsChecked = true;
                lb.SelectedItem = cb;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
           
        }

        /// <summary>
        /// Reads the edited rows back into the properties, dispatching on the name text in each
        /// row's second column. Each row has its own try block, so a row that throws, such as the
        /// header, is skipped and the remaining rows are still read. Names that match no case are
        /// ignored, and options with no row keep their current value.
        /// </summary>
        public void PullFromDisplay(ListBox parentListBox)
        {
            foreach (object item in parentListBox.Items)
            {
                try
                {
                    StackPanel sp = item as StackPanel;

                    // Casting IsChecked to bool throws when it is null, which is the indeterminate
                    // state, so such a row is skipped and its property is left as it was. On the
                    // header row, the first child is not a CheckBox, so this line throws and that
                    // row is skipped too.
                    bool use = (bool)((sp.Children[0] as CheckBox).IsChecked);
                    string name = (sp.Children[1] as TextBlock).Text;

                    switch (name)
                    {
                        // Pattern used by every yes/no option: with Apply checked, the property
                        // takes the value box's state, true or false. With Apply cleared, it
                        // becomes null so it will not be applied or saved.
                        case "Enabled":
                            if (use)
                            { this.Enabled = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.Enabled = null; }
                            break;
                        case "AddToClientDesktop":
                            if (use)
                            { this.AddToClientDesktop = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.AddToClientDesktop = null; }
                            break;
                        case "AddToClientStartMenu":
                            if (use)
                            { this.AddToClientStartMenu = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.AddToClientStartMenu = null; }
                            break;
                        case "AnonymousConnectionsAllowed":
                            if (use)
                            { this.AnonymousConnectionsAllowed = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.AnonymousConnectionsAllowed = null; }
                            break;
                        case "AudioRequired":
                            if (use)
                            { this.AudioRequired = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.AudioRequired = null; }
                            break;
                        case "ColorDepth":
                            if (use)
                            {
                                // The Canvas's first child is the ListView built by the row
                                // builder. It is read as a ListBox, which ListView derives from. A
                                // SelectedIndex of -1 means nothing is selected and gives null,
                                // even when Apply is checked.
                                Canvas list = sp.Children[2] as Canvas;
                                ListBox temp = list.Children[0] as ListBox;
                                switch (temp.SelectedIndex)
                                {
                                    case 0: ColorDepth = Commands.ColorDepth.Unknown; break;
                                    case 1: ColorDepth = Commands.ColorDepth.Colors8Bit; break;
                                    case 2: ColorDepth = Commands.ColorDepth.Colors16Bit; break;
                                    case 3: ColorDepth = Commands.ColorDepth.Colors32Bit; break;
                                    default: ColorDepth = null; break;
                                }
                            }
                            else
                            { ColorDepth = null; }
                            break;
                        case "ConnectionsThroughAccessGatewayAllowed":
                            if (use)
                            { this.ConnectionsThroughAccessGatewayAllowed = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.ConnectionsThroughAccessGatewayAllowed = null; }
                            break;
                        case "CpuPriorityLevel":
                            if (use)
                            {
                                Canvas list = sp.Children[2] as Canvas;
                                ListBox temp = list.Children[0] as ListBox;
                                // These indexes mirror the order of entries created by
                                // CreateXPSILineCpuPriorityLevel. Reordering either side without
                                // the other would assign the wrong level.
                                switch (temp.SelectedIndex)
                                {
                                    case 0: this.CpuPriorityLevel = Commands.CpuPriorityLevel.Unknown; break;
                                    case 1: this.CpuPriorityLevel = Commands.CpuPriorityLevel.High; break;
                                    case 2: this.CpuPriorityLevel = Commands.CpuPriorityLevel.AboveNormal; break;
                                    case 3: this.CpuPriorityLevel = Commands.CpuPriorityLevel.Normal; break;
                                    case 4: this.CpuPriorityLevel = Commands.CpuPriorityLevel.BelowNormal; break;
                                    case 5: this.CpuPriorityLevel = Commands.CpuPriorityLevel.Low; break;
                                    default: this.CpuPriorityLevel = null; break;
                                }
                            }
                            else
                            { this.CpuPriorityLevel = null; }
                            break;
                        case "EncryptionRequired":
                            if (use)
                            { this.EncryptionRequired = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.EncryptionRequired = null; }
                            break;
                        case "EncryptionLevel":
                            if (use)
                            {
                                Canvas list = sp.Children[2] as Canvas;
                                ListBox temp = list.Children[0] as ListBox;
                                // These indexes mirror the entry order in
                                // CreateXPSILineEncryptionLevel, for example index 4 for Bits128.
                                switch (temp.SelectedIndex)
                                {
                                    case 0: EncryptionLevel = Commands.EncryptionLevel.Unknown; break;
                                    case 1: EncryptionLevel = Commands.EncryptionLevel.Basic; break;
                                    case 2: EncryptionLevel = Commands.EncryptionLevel.Bits40; break;
                                    case 3: EncryptionLevel = Commands.EncryptionLevel.Bits56; break;
                                    case 4: EncryptionLevel = Commands.EncryptionLevel.Bits128; break;
                                    case 5: EncryptionLevel = Commands.EncryptionLevel.LogOn; break;
                                    default: EncryptionLevel = null; break;
                                }
                            }
                            else
                            { EncryptionLevel = null; }
                            break;
                        case "HideWhenDisabled":
                            if (use)
                            { this.HideWhenDisabled = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.HideWhenDisabled = null; }
                            break;
                        case "InstanceLimit":
                            if (use)
                            {
                                // The text is converted as typed: "5" gives 5, while an empty
                                // string or "abc" throws FormatException and a number too large
                                // for an int throws OverflowException. Either failure sets the
                                // option to null.
                                try
                                { this.InstanceLimit = Convert.ToInt32((sp.Children[2] as TextBox).Text); }
                                catch
                                { this.InstanceLimit = null; }
                            }
                            else
                            { this.InstanceLimit = null; }
                            break;
                        case "LoadBalancingApplicationCheckEnabled":
                            if (use)
                            { this.LoadBalancingApplicationCheckEnabled = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.LoadBalancingApplicationCheckEnabled = null; }
                            break;
                        case "MaximizedOnStartup":
                            if (use)
                            { this.MaximizedOnStartup = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.MaximizedOnStartup = null; }
                            break;
                        case "MultipleInstancesPerUserAllowed":
                            if (use)
                            { this.MultipleInstancesPerUserAllowed = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.MultipleInstancesPerUserAllowed = null; }
                            break;
                        case "OfflineAccessAllowed":
                            if (use)
                            { this.OfflineAccessAllowed = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.OfflineAccessAllowed = null; }
                            break;
                        case "OtherConnectionsAllowed":
                            if (use)
                            { this.OtherConnectionsAllowed = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.OtherConnectionsAllowed = null; }
                            break;
                        case "PreLaunch":
                            if (use)
                            { this.PreLaunch = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.PreLaunch = null; }
                            break;
                        case "RunAsLeastPrivilegedUser":
                            if (use)
                            { this.RunAsLeastPrivilegedUser = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.RunAsLeastPrivilegedUser = null; }
                            break;
                        case "SkipPassThru":
                            if (use)
                            { this.SkipPassThru = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.SkipPassThru = null; }
                            break;
                        case "SslConnectionEnabled":
                            if (use)
                            { this.SslConnectionEnabled = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.SslConnectionEnabled = null; }
                            break;
                        case "StartMenuFolder":
                            // The text is taken as is, including an empty string.
                            // ApplyStandardItems later treats an empty folder as not set.
                            if (use)
                            { this.StartMenuFolder = (sp.Children[2] as TextBox).Text; }
                            else
                            { this.StartMenuFolder = null; }
                            break;
                        case "TitleBarHidden":
                            if (use)
                            { this.TitleBarHidden = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.TitleBarHidden = null; }
                            break;
                        case "WaitOnPrinterCreation":
                            if (use)
                            { this.WaitOnPrinterCreation = (sp.Children[2] as CheckBox).IsChecked; }
                            else
                            { this.WaitOnPrinterCreation = null; }
                            break;
                    }




                }
                catch
                { }

            }


        }


        /// <summary>
        /// Copies every non-null option onto the command object and leaves the command's own value
        /// in place for each null option. All copies share one try block, so if any setter throws,
        /// the catch ends the copying silently and the options after it are not applied.
        /// </summary>
        public void ApplyStandardItems(NewXAApplicationByName xapp)
        {
            try
            {
                if (this.Enabled != null)
                { xapp.Enabled = this.Enabled; }
                if (this.AddToClientDesktop != null)
                { xapp.AddToClientDesktop = this.AddToClientDesktop; }
                if (this.AddToClientStartMenu != null)
                { xapp.AddToClientStartMenu = this.AddToClientStartMenu; }
                if (this.AnonymousConnectionsAllowed != null)
                { xapp.AnonymousConnectionsAllowed = this.AnonymousConnectionsAllowed; }
                if (this.AudioRequired != null)
                { xapp.AudioRequired = this.AudioRequired; }
                if (this.ColorDepth != null)
                { xapp.ColorDepth = this.ColorDepth; }
                if (this.ConnectionsThroughAccessGatewayAllowed != null)
                { xapp.ConnectionsThroughAccessGatewayAllowed = this.ConnectionsThroughAccessGatewayAllowed; }
                if (this.CpuPriorityLevel != null)
                { xapp.CpuPriorityLevel = this.CpuPriorityLevel; }
                if (this.EncryptionRequired != null)
                { xapp.EncryptionRequired = this.EncryptionRequired; }
                if (this.EncryptionLevel != null)
                { xapp.EncryptionLevel = this.EncryptionLevel; }
                if (this.HideWhenDisabled != null)
                { xapp.HideWhenDisabled = this.HideWhenDisabled; }
                if (this.InstanceLimit != null)
                { xapp.InstanceLimit = this.InstanceLimit; }
                if (this.LoadBalancingApplicationCheckEnabled != null)
                { xapp.LoadBalancingApplicationCheckEnabled = this.LoadBalancingApplicationCheckEnabled; }
                if (this.MaximizedOnStartup != null)
                { xapp.MaximizedOnStartup = this.MaximizedOnStartup; }
                if (this.MultipleInstancesPerUserAllowed != null)
                { xapp.MultipleInstancesPerUserAllowed = this.MultipleInstancesPerUserAllowed; }
                if (this.OfflineAccessAllowed != null)
                { xapp.OfflineAccessAllowed = this.OfflineAccessAllowed; }
                if (this.OtherConnectionsAllowed != null)
                { xapp.OtherConnectionsAllowed = this.OtherConnectionsAllowed; }
                if (this.PreLaunch != null)
                { xapp.PreLaunch = this.PreLaunch; }
                if (this.RunAsLeastPrivilegedUser != null)
                { xapp.RunAsLeastPrivilegedUser = this.RunAsLeastPrivilegedUser; }
                if (this.SkipPassThru != null)
                { xapp.SkipPassThru = this.SkipPassThru; }
                if (this.SslConnectionEnabled != null)
                { xapp.SslConnectionEnabled = this.SslConnectionEnabled; }
                // The folder alone also requires non-empty text, so an empty string counts as not
                // set here even though SaveToRegistry stores it.
                if (this.StartMenuFolder != null && this.StartMenuFolder.Length > 0)
                { xapp.StartMenuFolder = this.StartMenuFolder; }
                    
                if (this.TitleBarHidden != null)
                { xapp.TitleBarHidden = this.TitleBarHidden; }
                if (this.WaitOnPrinterCreation != null)
                { xapp.WaitOnPrinterCreation = this.WaitOnPrinterCreation; }
            }
            catch 
            { }

        }
    }
}
