using System;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the names of the New-XAApplication parameters that an application of the given type
    /// takes: those whose page (AppProperty) the type has.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.ApplicationParameter, DefaultParameterSetName = ObrotroParameterSets.TypeDefault)]
    [XAOutputType(typeof(string))]
    [Example("C:\\PS>{0} -ApplicationType ServerInstalled", 1)]
    [RelatedLink(typeof(NewAppCmdlet))]
    public class GetAppParameterCmdlet : ObrotroCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.TypeDefault, ValueFromPipelineByPropertyName = true)]
        public ApplicationType ApplicationType { get; set; }

        /// <summary>
        /// The parameters are read from the cmdlet classes, not from the farm.
        /// </summary>
        protected override bool RequireIma
        {
            get { return false; }
        }

        protected override void ProcessRecordInternal()
        {
            foreach (PropertyInfo property in typeof(NewAppCmdlet).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attribute = (AppPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(AppPropertyAttribute), true);
                if (attribute != null && (attribute.AppTypes == null || attribute.AppTypes.Contains(ApplicationType)))
                {
                    WriteObject(property.Name);
                }
            }
        }
    }
}
