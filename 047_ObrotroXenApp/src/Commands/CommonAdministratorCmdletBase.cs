using System.Linq;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base for commands that change existing administrators. Derived classes fill Administrator
    /// as a template, and the selected administrators are updated from it.
    /// </summary>
    public abstract class CommonAdministratorCmdletBase : GetAdministratorCmdletBase
    {
        protected CommonAdministratorCmdletBase()
        {
            this.Administrator = new XAAdministrator();
        }

        internal XAAdministrator Administrator { get; private set; }

        internal bool InputPassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            var conn = GetService<IAdministratorTasks>();
            string[] names = EnumShouldProcessAdministrators().ToArray();
            // If no administrator is left to process, no service call is made.
            if (names.Length == 0)
                return;

            string[] passthruAdministrators = SetAdministratorCmdletBase.WriteAdministrator(Administrator, names, false, conn, this);
            if (passthruAdministrators != null && InputPassThru)
                WriteObject(GetAdministratorByName(passthruAdministrators, conn, this), true);
        }
    }
}
