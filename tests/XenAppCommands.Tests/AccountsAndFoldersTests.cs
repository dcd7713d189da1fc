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
        private readonly ModuleRunspace _pwsh;

        public AccountsAndFoldersTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
        }

        private string[] Strings(string script)
        {
            var output = _pwsh.Run(script, out var errors);
            Assert.Empty(errors);
            return output.Select(o => o.BaseObject.ToString()).ToArray();
        }

        /// <summary>The first part of the one error the script gives.</summary>
        private string ErrorId(string script)
        {
            _pwsh.Run(script, out var errors);
            return Assert.Single(errors).FullyQualifiedErrorId.Split(',')[0];
        }

        [Fact]
        public void Administrators_AreCreatedChangedGivenFoldersAndRemoved()
        {
            Assert.Equal(new[] { Environment.UserDomainName + @"\" + Environment.UserName + " Full" },
                Strings("Get-XAAdministrator -Current | ForEach-Object { $_.AdministratorName + ' ' + $_.AdministratorType }"));

            Assert.Equal(new[] { "ViewFarm", "LogOnConsole" },
                Strings(@"(New-XAAdministrator OBROTRO\helpdesk -AdministratorType Custom -FarmPrivileges ViewFarm,LogOnConsole).FarmPrivileges"));
            Assert.Equal(new[] { "ViewFarm", "EditConfigurationLog" },
                Strings(@"Set-XAAdministrator OBROTRO\helpdesk -FarmPrivileges ViewFarm,EditConfigurationLog; (Get-XAAdministrator OBROTRO\helpdesk).FarmPrivileges"));
            Assert.Equal(new[] { "False", "True" },
                Strings(@"Disable-XAAdministrator OBROTRO\helpdesk; (Get-XAAdministrator OBROTRO\helpdesk).Enabled; Enable-XAAdministrator OBROTRO\helpdesk; (Get-XAAdministrator OBROTRO\helpdesk).Enabled"));

            Assert.Equal(new[] { "Servers/Datacenter:ViewServers,LogOffSessions" }, Strings(
                @"Set-XAAdministratorFolder OBROTRO\helpdesk -FolderPath Servers/Datacenter -FolderPrivileges ViewServers,LogOffSessions
                  Get-XAAdministratorFolder OBROTRO\helpdesk | ForEach-Object { $_.FolderPath + ':' + ($_.FolderPrivileges -join ',') }"));
            Assert.Equal(new[] { @"OBROTRO\helpdesk" }, Strings("(Get-XAAdministrator -FolderPath Servers/Datacenter).AdministratorName"));
            Assert.Equal(new[] { "ViewFarm" },
                Strings(@"Remove-XAAdministratorPrivilege OBROTRO\helpdesk -FarmPrivileges EditConfigurationLog; (Get-XAAdministrator OBROTRO\helpdesk).FarmPrivileges"));

            Strings(@"Remove-XAAdministrator OBROTRO\helpdesk");
            Assert.Equal("GetAdminUidByName", ErrorId(@"Get-XAAdministrator OBROTRO\helpdesk"));
            Assert.Equal("BatchResolveAccountNameToDN", ErrorId(@"Get-XAAdministrator OBROTRO\NoSuchAdmin"));
        }

        [Fact]
        public void ApplicationAccounts_AreResolvedAndAdded()
        {
            Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Ledger -CommandLineExecutable ledger.exe -ServerNames XA-SRV02");

            // The cmdlet writes the application's report, which also reads its file types; only its
            // accounts are checked here.
            var report = _pwsh.Run(@"(Add-XAApplicationAccount Ledger OBROTRO\carol,'Domain Users').Accounts | ForEach-Object { $_.AccountDisplayName + ' ' + $_.AccountType }", out _);
            Assert.Equal(new[] { @"OBROTRO\carol User", @"OBROTRO\Domain Users Group" }, report.Select(o => o.BaseObject.ToString()));

            Assert.Equal("BatchResolveAccountNameToDN", ErrorId(@"Add-XAApplicationAccount Ledger OBROTRO\nobody"));
        }

        [Fact]
        public void Folders_AreCreatedListedMovedAndRemoved()
        {
            Strings("New-XAFolder Applications/Tools; New-XAFolder Applications/Tools/Editors; New-XAFolder Servers/Rack1");
            Assert.Equal(new[] { "Applications/Tools/Editors" }, Strings("(Get-XAFolder Applications/Tools).FolderPath"));

            Strings("Move-XAFolder Applications/Tools/Editors -ToFolderPath Applications/Accessories");
            Assert.Contains("Applications/Accessories/Editors", Strings("(Get-XAFolder Applications -Recurse).FolderPath"));
            Strings("Remove-XAFolder Applications/Tools");
            Assert.DoesNotContain("Applications/Tools", Strings("(Get-XAFolder Applications -Recurse).FolderPath"));
            Assert.Equal("ComApp.GetFolderId", ErrorId("Remove-XAFolder Applications/Tools"));

            var servers = Strings("Get-ChildItem XenApp:/Servers | ForEach-Object { if ($_ -is [string]) { $_ } else { $_.ServerName } }");
            Assert.Contains("Rack1", servers);
            Assert.Contains("XA-SRV01", servers);
            // Only its subfolders are checked here; the applications listed after them come from the
            // application calls.
            var applications = _pwsh.Run("Get-ChildItem XenApp:/Applications | Where-Object { $_ -is [string] }", out _);
            Assert.Contains("Accessories", applications.Select(o => o.BaseObject.ToString()));
        }

        [Fact]
        public void WorkerGroups_TakeServersAndMoveBetweenFolders()
        {
            Assert.Equal(new[] { "XA-SRV01" }, Strings("(New-XAWorkerGroup Pool-Test -ServerNames XA-SRV01).ServerNames"));
            Assert.Equal(new[] { "XA-SRV02" }, Strings("(Set-XAWorkerGroup Pool-Test -ServerNames XA-SRV02 -PassThru).ServerNames"));
            Assert.Equal(new[] { "XA-SRV02", "XA-SRV03" }, Strings("(Add-XAWorkerGroupServer Pool-Test -ServerNames XA-SRV03).ServerNames"));
            Assert.Contains("Pool-Test", Strings("(Get-XAWorkerGroup -ServerName XA-SRV03).WorkerGroupName"));

            Assert.Equal(new[] { "WorkerGroups/Tests" }, Strings("(Move-XAWorkerGroup Pool-Test -ToFolderPath WorkerGroups/Tests -Force -PassThru).FolderPath"));
            Assert.Equal(new[] { "Pool-Test" }, Strings("(Get-XAWorkerGroup -FolderPath WorkerGroups/Tests).WorkerGroupName"));
            Assert.Equal("GetUidByName", ErrorId("Get-XAWorkerGroup -FolderPath WorkerGroups/NoSuchFolder"));

            Strings("Remove-XAWorkerGroup Pool-Test");
        }
    }
}
