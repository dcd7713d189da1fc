// Stand-in for the MMC 3.0 managed snap-in SDK's installer (Microsoft.ManagementConsole.SnapInInstaller): registers the
// snap-ins of the installer's assembly under HKLM\SOFTWARE\Microsoft\MMC (here in the registry stand-in).
using System;
using System.Collections;
using System.Linq;
using Microsoft.Win32;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// The SDK's SnapInInstaller derives from System.Configuration.Install.Installer and overrides
    /// its Install and Uninstall; this stub derives from Component, so it has no installer Context,
    /// nested installers, Commit or Rollback, and its two methods run only when called directly.
    /// </summary>
    public class SnapInInstaller : System.ComponentModel.Component
    {
        private const string SnapInsKey = @"SOFTWARE\Microsoft\MMC\SnapIns";
        private const string NodeTypesKey = @"SOFTWARE\Microsoft\MMC\NodeTypes";

        public virtual void Install(IDictionary stateSaver)
        {
            foreach (var type in SnapInTypes())
            {
                var settings = (SnapInSettingsAttribute)type.GetCustomAttributes(typeof(SnapInSettingsAttribute), false)[0];
                var id = "FX:" + settings.Guid.ToString("B");
                using (var key = Registry.LocalMachine.CreateSubKey(SnapInsKey + "\\" + id))
                {
                    key.SetValue("NameString", settings.DisplayName ?? type.Name);
                    key.SetValue("Description", settings.Description ?? string.Empty);
                    key.SetValue("Provider", settings.Vendor ?? string.Empty);
                    key.SetValue("Type", type.AssemblyQualifiedName);
                    key.SetValue("ApplicationBase", AppContext.BaseDirectory);
                    key.SetValue("AssemblyName", type.Assembly.GetName().Name);
                }
                foreach (ExtendsNodeTypeAttribute extends in type.GetCustomAttributes(typeof(ExtendsNodeTypeAttribute), false))
                {
                    using (var key = Registry.LocalMachine.CreateSubKey(NodeTypesKey + "\\" + extends.NodeType.ToString("B") + @"\Extensions\NameSpace"))
                    {
                        key.SetValue(id, settings.DisplayName ?? type.Name);
                    }
                }
                if (stateSaver != null)
                {
                    stateSaver[id] = type.AssemblyQualifiedName;
                }
            }
        }

        public virtual void Uninstall(IDictionary savedState)
        {
            foreach (var type in SnapInTypes())
            {
                var settings = (SnapInSettingsAttribute)type.GetCustomAttributes(typeof(SnapInSettingsAttribute), false)[0];
                var id = "FX:" + settings.Guid.ToString("B");
                Registry.LocalMachine.DeleteSubKeyTree(SnapInsKey + "\\" + id, false);
                foreach (ExtendsNodeTypeAttribute extends in type.GetCustomAttributes(typeof(ExtendsNodeTypeAttribute), false))
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(NodeTypesKey + "\\" + extends.NodeType.ToString("B") + @"\Extensions\NameSpace", true))
                    {
                        key?.DeleteValue(id, false);
                    }
                }
            }
        }

        private System.Collections.Generic.IEnumerable<Type> SnapInTypes()
        {
            return GetType().Assembly.GetTypes()
                .Where(t => typeof(SnapInBase).IsAssignableFrom(t) && !t.IsAbstract && t.IsDefined(typeof(SnapInSettingsAttribute), false));
        }
    }
}
