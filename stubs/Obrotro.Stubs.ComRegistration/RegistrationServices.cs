// Stand-in for the .NET Framework's System.Runtime.InteropServices.RegistrationServices (regasm.exe): registers the
// public COM-visible classes of an assembly under HKEY_CLASSES_ROOT\CLSID (in the registry stand-in) and runs their
// [ComRegisterFunction] / [ComUnregisterFunction] methods, as regasm does.
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace System.Runtime.InteropServices
{
    [Flags]
    public enum AssemblyRegistrationFlags
    {
        None = 0,
        SetCodeBase = 1
    }

    public class RegistrationServices
    {
        public virtual bool RegisterAssembly(Assembly assembly, AssemblyRegistrationFlags flags)
        {
            var types = RegistrableTypes(assembly);
            foreach (var type in types)
            {
                var clsid = "CLSID\\" + Marshal.GenerateGuidForType(type).ToString("B").ToUpperInvariant();
                // The framework's RegisterAssembly also writes a ProgId key and a per-version
                // subkey under InprocServer32; this stub writes only the keys below.
                using (var key = Registry.ClassesRoot.CreateSubKey(clsid))
                {
                    key.SetValue(string.Empty, type.FullName);
                }
                using (var key = Registry.ClassesRoot.CreateSubKey(clsid + "\\InprocServer32"))
                {
                    key.SetValue(string.Empty, "mscoree.dll");
                    key.SetValue("ThreadingModel", "Both");
                    key.SetValue("Class", type.FullName);
                    key.SetValue("Assembly", assembly.FullName);
                    key.SetValue("RuntimeVersion", Environment.Version.ToString());
                    if ((flags & AssemblyRegistrationFlags.SetCodeBase) != 0 && !string.IsNullOrEmpty(assembly.Location))
                    {
                        key.SetValue("CodeBase", new Uri(assembly.Location).AbsoluteUri);
                    }
                }
                Invoke(type, typeof(ComRegisterFunctionAttribute));
            }
            return types.Length > 0;
        }

        public virtual bool UnregisterAssembly(Assembly assembly)
        {
            var types = RegistrableTypes(assembly);
            foreach (var type in types)
            {
                Invoke(type, typeof(ComUnregisterFunctionAttribute));
                Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + Marshal.GenerateGuidForType(type).ToString("B").ToUpperInvariant(), false);
            }
            return types.Length > 0;
        }

        private static Type[] RegistrableTypes(Assembly assembly)
        {
            // Only classes qualify in this stub, while the framework also registers COM-visible
            // value types, under the Record key.
            return assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.IsImport && (t.IsPublic || t.IsNestedPublic) && Marshal.IsTypeVisibleFromCom(t)
                    && t.GetConstructor(Type.EmptyTypes) != null)
                .ToArray();
        }

        private static void Invoke(Type type, Type attribute)
        {
            foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.IsDefined(attribute, false)))
            {
                method.Invoke(null, new object[] { type });
            }
        }
    }
}
