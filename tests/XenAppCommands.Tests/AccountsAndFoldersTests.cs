/*
 * Exercises administrator, application-account, folder and worker-group cmdlets by running
 * PowerShell scripts in one ModuleRunspace. xUnit hands the same fixture to every test in the
 * class, so objects a test creates stay for later tests unless it removes them. Assertions compare
 * script output rendered as strings, or the id of the error a script reports, with expected
 * values. Run returns the raw output objects and discards errors through its out parameter, for
 * checks that look at only part of the output. Variables set in one script stay in the runspace
 * for the next.
 */
using System;
using System.Linq;
using Xunit;

namespace XenAppCommands.Tests
{
    /// <summary>
    /// The administrator, application-account, folder and worker-group cmdlets on the farm
    /// stand-in, one job group each.
    /// </summary>
    public sealed class AccountsAndFoldersTests : IClassFixture<ModuleRunspace>
    {
        /// <summary>
        /// One instance for the whole class, so administrators, folders, applications and worker
        /// groups created here carry over between tests.
        /// </summary>
        private readonly ModuleRunspace _pwsh;

        public AccountsAndFoldersTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
        }

        /// <summary>The first part of the one error the script gives.</summary>
        [Fact]
        public void Administrators_AreCreatedChangedGivenFoldersAndRemoved()
        {
            Assert.Equal(new[] { Environment.UserDomainName + @"\" + Environment.UserName + " Full" },
                _pwsh.Strings("Get-XAAdministrator -Current | ForEach-Object { $_.AdministratorName + ' ' + $_.AdministratorType }"));

            // A Custom administrator keeps its farm privileges in the order given.
            Assert.Equal(new[] { "ViewFarm", "LogOnConsole" },
                _pwsh.Strings(@"(New-XAAdministrator OBROTRO\helpdesk -AdministratorType Custom -FarmPrivileges ViewFarm,LogOnConsole).FarmPrivileges"));
            // Set replaces the whole list, so LogOnConsole is gone and EditConfigurationLog takes
            // its place.
            Assert.Equal(new[] { "ViewFarm", "EditConfigurationLog" },
                _pwsh.Strings(@"Set-XAAdministrator OBROTRO\helpdesk -FarmPrivileges ViewFarm,EditConfigurationLog; (Get-XAAdministrator OBROTRO\helpdesk).FarmPrivileges"));
            // Enabled is read right after each change in one script, giving False and then True.
            Assert.Equal(new[] { "False", "True" },
                _pwsh.Strings(@"Disable-XAAdministrator OBROTRO\helpdesk; (Get-XAAdministrator OBROTRO\helpdesk).Enabled; Enable-XAAdministrator OBROTRO\helpdesk; (Get-XAAdministrator OBROTRO\helpdesk).Enabled"));

            // Folder privileges are joined with commas after the folder path, so the one folder
            // gives one line.
            Assert.Equal(new[] { "Servers/Datacenter:ViewServers,LogOffSessions" }, _pwsh.Strings(
                @"Set-XAAdministratorFolder OBROTRO\helpdesk -FolderPath Servers/Datacenter -FolderPrivileges ViewServers,LogOffSessions
                  Get-XAAdministratorFolder OBROTRO\helpdesk | ForEach-Object { $_.FolderPath + ':' + ($_.FolderPrivileges -join ',') }"));
            // Filtering by -FolderPath finds administrators who hold privileges on that folder.
            Assert.Equal(new[] { @"OBROTRO\helpdesk" }, _pwsh.Strings("(Get-XAAdministrator -FolderPath Servers/Datacenter).AdministratorName"));
            // Only the named privilege is taken out, leaving ViewFarm.
            Assert.Equal(new[] { "ViewFarm" },
                _pwsh.Strings(@"Remove-XAAdministratorPrivilege OBROTRO\helpdesk -FarmPrivileges EditConfigurationLog; (Get-XAAdministrator OBROTRO\helpdesk).FarmPrivileges"));

            // The error ids differ by case: a removed administrator fails at GetAdminUidByName,
            // while a name that never resolves to an account fails at BatchResolveAccountNameToDN.
            _pwsh.Strings(@"Remove-XAAdministrator OBROTRO\helpdesk");
            Assert.Equal("GetAdminUidByName", _pwsh.ErrorId(@"Get-XAAdministrator OBROTRO\helpdesk"));
            Assert.Equal("BatchResolveAccountNameToDN", _pwsh.ErrorId(@"Get-XAAdministrator OBROTRO\NoSuchAdmin"));
        }

        /// <summary>
        /// Administrators handed to the farm by id or DN (objects given, the privilege cmdlets'
        /// read-back) are written with the names the farm holds for them.
        /// </summary>
        [Fact]
        public void Administrators_HandedOnByIdAreWrittenWithTheirNames()
        {
            // Each step writes one line per administrator, in the order the two were fetched. The
            // privileges go from ViewFarm to ViewFarm,LogOnConsole after Add, then to LogOnConsole
            // once ViewFarm is removed by name. The last two lines come from removing the fetched
            // objects. Add-XAAdministratorPrivilege writes its objects without -PassThru.
            Assert.Equal(new[] { @"OBROTRO\alice ViewFarm", @"OBROTRO\bob ViewFarm", @"OBROTRO\alice False", @"OBROTRO\bob False",
                                 @"OBROTRO\alice True", @"OBROTRO\bob True", @"OBROTRO\alice ViewFarm,LogOnConsole", @"OBROTRO\bob ViewFarm,LogOnConsole",
                                 @"OBROTRO\alice LogOnConsole", @"OBROTRO\bob LogOnConsole", @"OBROTRO\alice", @"OBROTRO\bob" }, _pwsh.Strings(
                @"New-XAAdministrator OBROTRO\alice -AdministratorType Custom | Out-Null; New-XAAdministrator OBROTRO\bob -AdministratorType Custom | Out-Null
                  $admins = Get-XAAdministrator OBROTRO\alice,OBROTRO\bob
                  Set-XAAdministrator -InputObject $admins -FarmPrivileges ViewFarm -PassThru | ForEach-Object { $_.AdministratorName + ' ' + $_.FarmPrivileges }
                  Disable-XAAdministrator -InputObject $admins -PassThru | ForEach-Object { $_.AdministratorName + ' ' + $_.Enabled }
                  Enable-XAAdministrator -InputObject $admins -PassThru | ForEach-Object { $_.AdministratorName + ' ' + $_.Enabled }
                  Add-XAAdministratorPrivilege -InputObject $admins -FarmPrivileges LogOnConsole | ForEach-Object { $_.AdministratorName + ' ' + ($_.FarmPrivileges -join ',') }
                  Remove-XAAdministratorPrivilege OBROTRO\alice,OBROTRO\bob -FarmPrivileges ViewFarm -PassThru | ForEach-Object { $_.AdministratorName + ' ' + $_.FarmPrivileges }
                  (Remove-XAAdministrator -InputObject $admins -PassThru).AdministratorName"));
            // The runspace keeps $admins from the script above; those objects now refer to removed
            // administrators, so Disable fails with id GetPrivilege3.
            Assert.Equal("GetPrivilege3", _pwsh.ErrorId("Disable-XAAdministrator -InputObject $admins[0] -PassThru"));
        }

        [Fact]
        public void ApplicationAccounts_AreResolvedAndAdded()
        {
            // Ledger is created and not removed, so it remains in the shared farm for later tests.
            _pwsh.Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Ledger -CommandLineExecutable ledger.exe -ServerNames XA-SRV02");

            // The cmdlet writes the application's report, which also reads its file types; only its
            // accounts are checked here.
            var report = _pwsh.Run(@"(Add-XAApplicationAccount Ledger OBROTRO\carol,'Domain Users').Accounts | ForEach-Object { $_.AccountDisplayName + ' ' + $_.AccountType }", out _);
            // A qualified name resolves as User, and the group given without a domain comes back
            // with the domain prefix as Group.
            Assert.Equal(new[] { @"OBROTRO\carol User", @"OBROTRO\Domain Users Group" }, report.Select(o => o.BaseObject.ToString()));

            // An account that cannot be resolved fails at name resolution, so nothing is added.
            Assert.Equal("BatchResolveAccountNameToDN", _pwsh.ErrorId(@"Add-XAApplicationAccount Ledger OBROTRO\nobody"));
        }

        /// <summary>An account given as an object's "@{...}" text, as Import-Csv rows give, is read from its last property.</summary>
        [Fact]
        public void ApplicationAccounts_GivenAsObjectTextAreAdded()
        {
            _pwsh.Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Journal -CommandLineExecutable journal.exe -ServerNames XA-SRV02");
            // The object binds as its text form; with one property, its last property holds the
            // account name.
            var report = _pwsh.Run(@"(Add-XAApplicationAccount Journal ([pscustomobject]@{ AccountDisplayName = 'OBROTRO\carol' })).Accounts | ForEach-Object AccountDisplayName", out _);
            Assert.Equal(new[] { @"OBROTRO\carol" }, report.Select(o => o.BaseObject.ToString()));
        }

        [Fact]
        public void Folders_AreCreatedListedMovedAndRemoved()
        {
            // Editors is nested under Tools, so listing Tools without -Recurse yields only the
            // Editors path.
            _pwsh.Strings("New-XAFolder Applications/Tools; New-XAFolder Applications/Tools/Editors; New-XAFolder Servers/Rack1");
            Assert.Equal(new[] { "Applications/Tools/Editors" }, _pwsh.Strings("(Get-XAFolder Applications/Tools).FolderPath"));

            // Moving Editors to -ToFolderPath Applications/Accessories makes its path
            // Applications/Accessories/Editors, which a recursive listing of Applications then
            // shows.
            _pwsh.Strings("Move-XAFolder Applications/Tools/Editors -ToFolderPath Applications/Accessories");
            Assert.Contains("Applications/Accessories/Editors", _pwsh.Strings("(Get-XAFolder Applications -Recurse).FolderPath"));
            // Tools is empty after the move. A second removal fails at the folder id lookup, with
            // id ComApp.GetFolderId.
            _pwsh.Strings("Remove-XAFolder Applications/Tools");
            Assert.DoesNotContain("Applications/Tools", _pwsh.Strings("(Get-XAFolder Applications -Recurse).FolderPath"));
            Assert.Equal("ComApp.GetFolderId", _pwsh.ErrorId("Remove-XAFolder Applications/Tools"));

            // The provider listing mixes subfolder names, given as strings, with server objects,
            // so each item is turned into a name by its type.
            var servers = _pwsh.Strings("Get-ChildItem XenApp:/Servers | ForEach-Object { if ($_ -is [string]) { $_ } else { $_.ServerName } }");
            Assert.Contains("Rack1", servers);
            Assert.Contains("XA-SRV01", servers);
            // Only its subfolders are checked here; the applications listed after them come from the
            // application calls.
            var applications = _pwsh.Run("Get-ChildItem XenApp:/Applications | Where-Object { $_ -is [string] }", out _);
            // Accessories, created by the move, now lists as a subfolder of Applications.
            Assert.Contains("Accessories", applications.Select(o => o.BaseObject.ToString()));
        }

        /// <summary>A folder whose name begins a sibling's name holds none of that sibling's folders.</summary>
        [Fact]
        public void Folders_UnderAFolderAreNotThoseOfASiblingItsNameBegins()
        {
            _pwsh.Strings("New-XAFolder Applications/Fin; New-XAFolder Applications/Fin/Reports");
            // A sibling whose name starts with Fin, such as Finance, must not have its folders
            // listed here; only whole path segments count, so only Fin/Reports comes back.
            Assert.Equal(new[] { "Applications/Fin/Reports" }, _pwsh.Strings("(Get-XAFolder Applications/Fin -Recurse).FolderPath"));
            // The child is removed before its parent, so the shared fixture is left without either
            // folder.
            _pwsh.Strings("Remove-XAFolder Applications/Fin/Reports; Remove-XAFolder Applications/Fin");
        }

        [Fact]
        public void WorkerGroups_TakeServersAndMoveBetweenFolders()
        {
            // New sets the first server list, Set with -PassThru replaces it with XA-SRV02, and
            // Add-XAWorkerGroupServer appends XA-SRV03 after it.
            Assert.Equal(new[] { "XA-SRV01" }, _pwsh.Strings("(New-XAWorkerGroup Pool-Test -ServerNames XA-SRV01).ServerNames"));
            Assert.Equal(new[] { "XA-SRV02" }, _pwsh.Strings("(Set-XAWorkerGroup Pool-Test -ServerNames XA-SRV02 -PassThru).ServerNames"));
            Assert.Equal(new[] { "XA-SRV02", "XA-SRV03" }, _pwsh.Strings("(Add-XAWorkerGroupServer Pool-Test -ServerNames XA-SRV03).ServerNames"));
            Assert.Contains("Pool-Test", _pwsh.Strings("(Get-XAWorkerGroup -ServerName XA-SRV03).WorkerGroupName"));

            // -PassThru returns the moved group, so its new FolderPath can be read in the same
            // call.
            Assert.Equal(new[] { "WorkerGroups/Tests" }, _pwsh.Strings("(Move-XAWorkerGroup Pool-Test -ToFolderPath WorkerGroups/Tests -Force -PassThru).FolderPath"));
            Assert.Equal(new[] { "Pool-Test" }, _pwsh.Strings("(Get-XAWorkerGroup -FolderPath WorkerGroups/Tests).WorkerGroupName"));
            // An unknown folder gives the error id GetUidByName rather than an empty list.
            Assert.Equal("GetUidByName", _pwsh.ErrorId("Get-XAWorkerGroup -FolderPath WorkerGroups/NoSuchFolder"));

            // Removing the group keeps it out of later tests that share this runspace.
            _pwsh.Strings("Remove-XAWorkerGroup Pool-Test");
        }
    }
}
