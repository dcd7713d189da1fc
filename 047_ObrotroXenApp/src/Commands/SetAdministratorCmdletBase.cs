/*
 * Shared processing for cmdlets that create or change administrators. Parameters land in internal
 * properties. Each record then resolves its target names into ResolvedName, asking ShouldProcess
 * for each one. WriteAdministrator sends the Administrator template with those names to
 * NewAdministrator or SetAdministrator. When the error check passes, the administrators named in
 * the results are looked up again and written if PassThru is set, or whenever IsAddCmdlet is true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    public abstract class SetAdministratorCmdletBase : ObrotroCmdletBase
    {
        internal SetAdministratorCmdletBase()
        {
            Administrator = new XAAdministrator();
        }

        #region Virtual properties
        /// <summary>
        /// An override that returns true switches name resolution to the template's own name, calls
        /// NewAdministrator instead of SetAdministrator, and forces pass-through.
        /// </summary>
        protected virtual bool IsAddCmdlet { get { return false; } }
        #endregion

        #region Local properties
        internal bool IsPassThru
        {
            get { return IsAddCmdlet || InputPassThru; }
        }
        #endregion

        #region Properties to hold data from cmdlet parameters
        internal XAAdministrator Administrator { get; set; }
        internal XAAdministrator[] InputAdministrator { get; set; }
        internal bool InputPassThru { get; set; }
        internal string[] InputName { get; set; }
        internal string[] ResolvedName { get; set; }
        #endregion

        #region ShouldProcess enumerator methods
        /// <summary>
        /// Confirms each administrator by display name but yields its id, so ByObject input
        /// resolves to ids rather than names.
        /// </summary>
        internal IEnumerable<string> ShouldProcessInputObject(IEnumerable<XAAdministrator> admins)
        {
            foreach (var admin in admins)
            {
                if (ShouldProcess(admin.AdministratorName))
                    yield return admin.AdministratorId;
            }
        } 
        #endregion

        #region Work methods
        private bool ApplyInputAdministrator()
        {
            // A new administrator has no existing entry to search, so its only name is the one in
            // the template, and it is confirmed once.
            if (IsAddCmdlet)
            {
                ResolvedName = new string[] { Administrator.AdministratorName };
                if (!ShouldProcess(Administrator.AdministratorName))
                    return false;
            }
            else
            {
                // Only wildcard names in the ByName set are expanded through the service, while
                // plain names are confirmed as given.
                if (ParameterSetName == "ByName" && IsWildcard(InputName))
                {
                    var conn = GetService<Service.IAdministratorTasks>();
                    ResolvedName = ShouldProcessString(GetAdministratorCmdletBase.GetAdministratorByName(InputName, conn, this).Select(w => w.AdministratorName)).ToArray();
                }
                else if (ParameterSetName == "ByObject")
                {
                    ResolvedName = ShouldProcessInputObject(InputAdministrator).ToArray();
                }
                else
                {
                    ResolvedName = ShouldProcessString(InputName).ToArray();
                }

                // An empty result means nothing matched or the user declined every item, so the
                // caller skips the service call.
                if (ResolvedName.Length == 0)
                    return false;
            }
            return true;
        }
        #endregion

        #region Protected helper methods
        protected bool PreprocessAdministrator()
        {
            return ApplyInputAdministrator();
        }
        #endregion

        #region Override methods
        protected override void ProcessRecordInternal()
        {
            if (PreprocessAdministrator())
            {
                Obrotro.XenApp.Service.IAdministratorTasks conn = GetService<Obrotro.XenApp.Service.IAdministratorTasks>();
                string[] passthruAdministrators = WriteAdministrator(Administrator, ResolvedName, IsAddCmdlet, conn, this);
                // A null here means CheckImaError returned false, so nothing is written back.
                if (passthruAdministrators != null)
                {
                    if (IsPassThru)
                        WriteObject(GetAdministratorCmdletBase.GetAdministratorByName(passthruAdministrators, conn, this), true);
                }
            }
        }
        #endregion

        #region Static helper methods
        internal static string[] WriteAdministrator(XAAdministrator admin, string[] name, bool isNewAdmin, Service.IAdministratorTasks conn, IErrorHandler handler)
        {
            var serviceParams = new Service.AdministratorTaskParams();
            serviceParams.Names = name;
            serviceParams.Template = admin;

            Service.TaskResults results = null;
            if (isNewAdmin)
                results = conn.NewAdministrator(serviceParams);
            else
                results = conn.SetAdministrator(serviceParams);

            // Returns null when the error check fails, which ProcessRecordInternal treats as
            // nothing to pass through.
            if (!handler.CheckImaError(results.ErrorItems))
                return null;

            return results.PassthruItems;
        } 
        #endregion
    }
}
