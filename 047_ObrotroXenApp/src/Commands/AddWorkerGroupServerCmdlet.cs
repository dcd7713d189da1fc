/*
 * Defines the Add-XAWorkerGroupServer cmdlet, which picks worker groups by name or as objects and
 * stores them in the inherited Input. The servers, server groups and OUs to add are collected in
 * the inherited Template, and the optional credential goes into InputCredential. No parameter
 * keeps its own backing field, so the base class sees every bound value directly. IsAddCmdlet
 * returning true selects the add behaviour of SetWorkerGroupServerCmdletBase, which supplies the
 * processing.
 */
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    [Cmdlet(VerbsCommon.Add, "XAWorkerGroupServer", DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAWorkerGroup))]
    public class AddWorkerGroupServerCmdlet : SetWorkerGroupServerCmdletBase
    {
        /// <summary>
        /// Belongs to the default Name parameter set. A pipeline object's WorkerGroupName or Name
        /// property can bind it.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true,
            ParameterSetName = ObrotroParameterSets.Name)]
        [Alias("Name")]
        public string[] WorkerGroupName
        {
            get
            {
                return this.Input.Name;
            }

            set
            {
                this.Input.Name = value;
            }
        }

        /// <summary>
        /// Belongs to the Object parameter set. Only a null array is rejected; an empty array
        /// passes validation.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAWorkerGroup[] InputObject
        {
            get
            {
                return this.Input.InputObject;
            }

            set
            {
                this.Input.InputObject = value;
            }
        }

        /// <summary>
        /// Not mandatory and bound in both sets, so a call may add only server groups or OUs.
        /// ValidateNotNull still rejects an explicit null.
        /// </summary>
        [Parameter(Position = 1, ValueFromPipelineByPropertyName = true)]
        [Alias("ServerName")]
        [ValidateNotNull]
        public string[] ServerNames
        {
            get
            {
                return this.Template.ServerNames;
            }

            set
            {
                this.Template.ServerNames = value;
            }
        }

        /// <summary>
        /// Optional and named only, since it has no Position. The values are kept in Template
        /// beside ServerNames.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public string[] ServerGroups
        {
            get
            {
                return this.Template.ServerGroups;
            }

            set
            {
                this.Template.ServerGroups = value;
            }
        }

        /// <summary>
        /// Optional and named only. A null array is refused, but empty strings inside the array are
        /// not checked here.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public string[] OUs
        {
            get
            {
                return this.Template.OUs;
            }

            set
            {
                this.Template.OUs = value;
            }
        }

        /// <summary>
        /// The Credential attribute lets a plain user name be given, which PowerShell turns into a
        /// PSCredential by prompting. The parameter names no set, so both sets accept it.
        /// </summary>
        [Parameter]
        [Credential()]
        public PSCredential Credential
        {
            get
            {
                return this.InputCredential;
            }

            set
            {
                this.InputCredential = value;
            }
        }

        /// <summary>
        /// Returning true marks this as the add variant, as opposed to a remove, of the shared
        /// worker-group-server base.
        /// </summary>
        protected override bool IsAddCmdlet
        {
            get { return true; }
        }
    }
}
