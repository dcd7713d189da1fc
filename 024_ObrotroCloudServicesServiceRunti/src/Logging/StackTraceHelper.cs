using System;
using System.Diagnostics;
using System.Reflection;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    /// <summary>
    /// Used to get calling method details within log messages
    /// </summary>
    public static class StackTraceHelper
    {
        /// <summary>
        /// Gets the calling Method
        /// </summary>
        /// <returns>Calling method</returns>
        public static MethodBase GetMethodFrameFromCaller()
        {
            try
            {
                // Frame 0 is this method and frame 1 is the logger's Write, so frame 2 is the code
                // that called the logger. Calling this from any other depth names the wrong
                // method.
                var sf = new StackFrame(2);
                return sf.GetMethod();
            }
            catch (Exception)
            {
                // A failed stack walk yields null, and callers must handle a null method when
                // formatting SourceCode.
                return null;
            }
        }
    }
}
