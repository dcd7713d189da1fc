/*
 * Builds a virtual IP range from three mandatory parameters and asks the farm task service to
 * create it. The parameter setters write straight into one shared XAVirtualIPRange template.
 * ServerNameAndCount is parsed from "name:count" strings into server entries and rebuilt in that
 * form when it is read. ProcessRecordInternal asks for confirmation with ShouldProcess, wraps the
 * template in VirtualIPRangeTaskParams, and writes the template out only when CheckImaError
 * returns true for the result's errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    [Cmdlet(VerbsCommon.New, "XAVirtualIPRange", SupportsShouldProcess = true)]
    [Example(@"C:\PS>{0} 192.168.1.1-192.168.1.50 255.255.255.0 SERVER1:10", 1)]
    [RelatedLink(typeof(RemoveVirtualIPRangeCmdlet))]
    [RelatedLink(typeof(GetVirtualIPRangeCmdlet))]
    public class NewVirtualIPRangeCmdlet : Core.ObrotroCmdletBase
    {
        /// <summary>
        /// The template that every parameter setter fills; it is sent to the service as is and
        /// written to the pipeline on success.
        /// </summary>
        XAVirtualIPRange Input = new XAVirtualIPRange();

        #region Parameters

        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName")]
        public string IPRange
        {
            get { return Input.IPRange; }
            set
            {
                Input.IPRange = value;
            }
        }

        [Parameter(Mandatory = true, Position = 1)]
        public string SubnetMask
        {
            get { return Input.SubnetMask; }
            set
            {
                Input.SubnetMask = value;
            }
        }


        [Parameter(Mandatory = true, Position = 2)]
        [ValidateNotNullOrEmpty]
        public string[] ServerNameAndCount
        {
            get { return GetServerNames(); }
            set { SetServerNames(value); }
        }


        #endregion


        protected override void ProcessRecordInternal()
        {
            if (!ShouldProcess(IPRange))
                return;

            var ifarm = GetService<Service.IFarmTasks>();

            var param = new VirtualIPRangeTaskParams();
            param.Template = Input;
            var results = ifarm.NewVirtualIPRange(param);
            if (CheckImaError(results.ErrorItems))
            {
                WriteObject(Input);
            }
        }

        private string[] GetServerNames()
        {
            if (Input.Servers == null) return null;
            // Rebuilds the "name:count" form, e.g. ServerName SERVER1 with Count 10 gives
            // "SERVER1:10".
            return Input.Servers.Select(s => string.Concat(s.ServerName, ":", s.Count)).ToArray();
        }

        private void SetServerNames(string[] value)
        {
            if (value == null) return;
            List<VirtualIPRangeServer> list = new List<VirtualIPRangeServer>();
            foreach (var item in value)
            {
                VirtualIPRangeServer vp = new VirtualIPRangeServer();
                // "SERVER1:10" splits into exactly two parts, giving name SERVER1 and count 10.
                // "SERVER1" or "a:b:c" does not, so the whole item becomes the name and Count is
                // left unset.
                var i = item.Split(':');
                if (i.Length == 2)
                {
                    vp.ServerName = i[0];
                    int c;
                    // A non-numeric count such as "SERVER1:x" keeps the name but leaves Count
                    // unset.
                    if (int.TryParse(i[1], out c))
                    {
                        vp.Count = c;
                    }
                }
                else
                {
                    vp.ServerName = item;
                }
                list.Add(vp);
            }
            // Each assignment replaces the whole server list rather than adding to it.
            Input.Servers = list.ToArray();
        }

    }
}
