/*
 * TaskResults subclass that returns profile applications as an array.
 */
using Obrotro.XenApp.Commands;
using Obrotro.Common.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetProfileAppResults : TaskResults
    {
        public XAProfileApplication[] Apps { get; set; }
    }
}
