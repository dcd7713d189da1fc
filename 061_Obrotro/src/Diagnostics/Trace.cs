using System;
using System.Globalization;

namespace Obrotro.Diagnostics
{
    /// <summary>
    /// Trace output of one module, written through System.Diagnostics.Trace under the module name
    /// given by the <see cref="TracingModuleAttribute"/> on the module class.
    /// </summary>
    public class Trace
    {
        public Trace(Type moduleType)
        {
            if (moduleType == null)
                throw new ArgumentNullException("moduleType");
            TracingModuleAttribute module = (TracingModuleAttribute)Attribute.GetCustomAttribute(moduleType, typeof(TracingModuleAttribute));
            ModuleName = module != null ? module.Name : moduleType.Name;
            ModuleGuid = module != null ? module.Guid : Guid.Empty;
        }

        public string ModuleName { get; private set; }

        public Guid ModuleGuid { get; private set; }

        /// <summary>Writes a trace message.</summary>
        public void TraceMsg(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine(Text(format, args), ModuleName);
        }

        /// <summary>Writes a trace message that reports an error.</summary>
        public void TraceErr(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine("Error: " + Text(format, args), ModuleName);
        }

        /// <summary>Writes the entry to or exit from a method or scope.</summary>
        public void TraceEntryExit(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine(Text(format, args), ModuleName);
        }

        /// <summary>Logs an error event.</summary>
        public void LogErrMsg(string format, params object[] args)
        {
            System.Diagnostics.Trace.TraceError(ModuleName + ": " + Text(format, args));
        }

        /// <summary>Logs an information event.</summary>
        public void LogInfoMsg(string format, params object[] args)
        {
            System.Diagnostics.Trace.TraceInformation(ModuleName + ": " + Text(format, args));
        }

        /// <summary>A message with no arguments is written as given, so braces in it need no escaping.</summary>
        private static string Text(string format, object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
