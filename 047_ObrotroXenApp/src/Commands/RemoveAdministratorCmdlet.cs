using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;


namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// The "Remove-XAAdministrator" cmdlet removes a single administrator from the XenApp farm.
    /// </summary>
    [XAOutputType(typeof(XAAdministrator))]
    [Cmdlet(VerbsCommon.Remove, ObrotroNouns.Administrator,
            DefaultParameterSetName = ObrotroParameterSets.Name,
            SupportsShouldProcess = true)]
    public class RemoveAdministratorCmdlet : GetAdministratorCmdletBase
    {
        /// <summary>
        /// Specifies the name of administrator to be removed
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [Alias("Name", "DisplayName", "AccountDisplayName")]
        public string[] AdministratorName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        /// <summary>
        /// Input administrator object of "Remove-XAAdministrator" cmdlet. It will be used to generate administrator names for administrators to be removed.
        /// Required with ParameterSet "ByObject".
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAAdministrator[] InputObject
        {
            get { return InputParams.InputObject; }
            set { InputParams.InputObject = value; }
        }


        /// <summary>
        /// This is an auto-property, not stored in InputParams. Its value alone decides both the
        /// enumeration overload used and whether output is written.
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru
        {
            get;
            set;
        }



        /// <summary>
        /// Each administrator is confirmed lazily. If AdministratorName is null, the prompt shows
        /// AdministratorId instead.
        /// </summary>
        private IEnumerable<XAAdministrator> EnumShouldDeleteAdmins()
        {
            // Both branches call the base's EnumAdministrators. Which overload runs depends only
            // on PassThru.
            IEnumerable<XAAdministrator> admins = PassThru ? EnumAdministrators(this, ParameterSetName) : EnumAdministrators();
            foreach (XAAdministrator admin in admins)
            {
                if (ShouldProcess(admin.AdministratorName ?? admin.AdministratorId))
                {
                    yield return admin;
                }
            }
        }

        /// <summary>
        /// Processes the record and makes we call to Server Admin service
        /// </summary>
        /// <see cref="Obrotro.XenApp.Service.IAdministratorTasks.RemoveAdministrator" />
        protected override void ProcessRecordInternal()
        {
            IAdministratorTasks adminService = GetService<IAdministratorTasks>();
            // ToArray completes every confirmation before anything is removed, so a single
            // RemoveAdministrator call covers all confirmed administrators.
            XAAdministrator[] admins = EnumShouldDeleteAdmins().ToArray();
            // If nothing was confirmed, there is no service call and no output.
            if (admins.Length == 0)
            {
                return;
            }

            AdministratorTaskParams taskParams = new AdministratorTaskParams();
            taskParams.ParameterSetName = ParameterSetName;
            // The service gets the id when one exists, and the name otherwise. The prompt prefers
            // the name, so an administrator with both shows its name but is removed by id.
            taskParams.Names = admins.Select(a => a.AdministratorId ?? a.AdministratorName).ToArray();

            TaskResults results = adminService.RemoveAdministrator(taskParams);

            CheckImaError(results.ErrorItems);

            if (PassThru)
            {
                foreach (XAAdministrator admin in admins)
                {
                    // Results may name an administrator by either form, so both are checked.
                    // Output follows the order of the confirmed list, and an administrator matched
                    // in neither form is not written.
                    if (results.PassthruItems.Contains(admin.AdministratorName) ||
                        results.PassthruItems.Contains(admin.AdministratorId))
                    {
                        WriteObject(admin);
                    }
                }
            }
        }
    }
}
