/*
 * TaskParams subclass holding application server bindings plus an executable and a working
 * directory.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class SetAppServerBindingParams : TaskParams
    {
        public XAApplicationServerBinding[] Bindings { get; set; }
        public string CommandLineExecutable { get; set; }
        public string WorkingDirectory { get; set; }
    }
}
