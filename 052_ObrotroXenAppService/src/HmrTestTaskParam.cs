/*
 * Two TaskParams subclasses for HMR tests, each with a server name. One takes test objects or
 * names; the other takes names and one template test.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetHmrTestParams : TaskParams
    {
        public XAHmrTest[] InputTest { get; set; }
        public string[] Name { get; set; }
        public string ServerName { get; set; }
    }

    public class HmrTestTaskParams : TaskParams
    {        
        public string[] Names { get; set; }
        public XAHmrTest Template { get; set; }
        public string ServerName { get; set; }
    }
}
