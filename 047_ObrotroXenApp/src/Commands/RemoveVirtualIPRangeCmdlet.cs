/*
 * Removes virtual IP ranges through the farm task service. The IPRange setter writes into shared
 * task parameters. ProcessRecordInternal narrows that list to the ranges the user confirms and
 * looks up their details. It then calls the remove task and, with PassThru, writes those looked-up
 * ranges whose IPRange appears in the result's PassthruItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    [Cmdlet(VerbsCommon.Remove, "XAVirtualIPRange", SupportsShouldProcess = true)]
    [Example(@"C:\PS>{0} 192.168.1.1-192.168.1.50", 1)]
    [RelatedLink(typeof(NewVirtualIPRangeCmdlet))]
    [RelatedLink(typeof(GetVirtualIPRangeCmdlet))]
    public class RemoveVirtualIPRangeCmdlet : Core.ObrotroCmdletBase
    {
        VirtualIPRangeTaskParams Input = new VirtualIPRangeTaskParams();

        #region Parameters

        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByVirtualIP", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] IPRange
        {
            get { return Input.VirtualIPRanges; }
            set
            {
                Input.VirtualIPRanges = value;
            }
        }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        #endregion


        protected override void ProcessRecordInternal()
        {
            var ifarm = GetService<Service.IFarmTasks>();
            // ToArray runs the lazy iterator once, so each confirmation prompt and verbose message
            // happens before the lookup and removal. Declined ranges are dropped from the request.
            Input.VirtualIPRanges = EnumShouldProcessVip().ToArray();
            // Details are captured before the removal call so that PassThru has objects to emit
            // for the ranges the call removes.
            var vipBeforDelete = GetVirtualIPRangeCmdlet.GetVipRangeByName(Input.VirtualIPRanges, ifarm).ToArray();

            var results = ifarm.RemoveVirtualIPRange(Input);
            // The return value is ignored, so errors do not stop PassThru output for the ranges
            // reported as removed.
            CheckImaError(results.ErrorItems);
            if (PassThru)
            {
                foreach (var vip in vipBeforDelete)
                {
                    if (results.PassthruItems.Contains(vip.IPRange))
                    {
                        WriteObject(vip);
                    }
                }
            }
        }

        IEnumerable<string> EnumShouldProcessVip()
        {
            foreach (var ipr in Input.VirtualIPRanges)
            {
                if (ShouldProcess(ipr))
                {
                    WriteVerbose(LocalizedStrings.ProcessingVirtualIP(ipr));
                    yield return ipr;
                }
            }
        }
    }
}
