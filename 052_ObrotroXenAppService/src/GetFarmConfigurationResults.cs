/*
 * TaskResults subclass that returns a single farm configuration object.
 */
using Obrotro.XenApp.Commands;
using System.Security;

namespace Obrotro.XenApp.Service
{
    public class GetFarmConfigurationResults : TaskResults
    {
        public XAFarmConfiguration Farm { get; set; }
    }
}
