using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;
using Obrotro.XenApp.Sdk;
using Xunit;

namespace XenAppSdk.Tests
{
    /// <summary>
    /// 053's command classes whose cmdlets the module lacked at first, run through 045's local
    /// runspace on the farm stand-in, one group each (the groups that the stand-in serves).
    /// </summary>
    public sealed class SdkCommandClassesTests : IClassFixture<LocalRunspace>
    {
        private readonly Runspace _runspace;

        public SdkCommandClassesTests(LocalRunspace local)
        {
            _runspace = local.Runspace;
        }

        [Fact]
        public void Applications_LoseAServerShowTheirIconAndAreRemoved()
        {
            var app = Assert.Single(_runspace.ExecuteCommand(new NewXAApplicationByName(ApplicationType.ServerInstalled, "SdkTool")
            {
                CommandLineExecutable = @"C:\Tools\tool.exe",
                ServerNames = new[] { "XA-SRV01", "XA-SRV02" },
            }));

            var changed = Assert.Single(_runspace.ExecuteCommand(new RemoveXAApplicationServerByName(new[] { "SdkTool" }, new[] { "XA-SRV02" }) { PassThru = true }));
            Assert.Equal(new[] { "XA-SRV01" }, Assert.IsType<XAApplicationReport>(changed).ServerNames);

            var icon = Assert.Single(_runspace.ExecuteCommand(new GetXAApplicationIconByObject(new[] { app })));
            Assert.Equal("SdkTool", icon.BrowserName);
            Assert.Equal(new[] { "32x32, 32 bpp" }, icon.IconFormats);

            var contentParameters = _runspace.ExecuteCommand(new GetXAApplicationParameterByTypeDefault(ApplicationType.Content)).ToArray();
            Assert.Contains("ContentAddress", contentParameters);
            Assert.DoesNotContain("CommandLineExecutable", contentParameters);

            var removed = Assert.Single(_runspace.ExecuteCommand(new RemoveXAApplicationByName(new[] { "SdkTool" }) { PassThru = true }));
            Assert.Equal(@"C:\Tools\tool.exe", removed.CommandLineExecutable);
            PSDataCollection<ErrorRecord> errors;
            Assert.Empty(_runspace.ExecuteCommand(new GetXAApplicationByName { BrowserName = new[] { "SdkTool" } }, out errors));
            Assert.Single(errors);
        }

        [Fact]
        public void WorkerGroupServers_AreListedAndRemoved()
        {
            _runspace.ExecuteCommand(new NewXAWorkerGroupByName("WG-SdkServers") { ServerNames = new[] { "XA-SRV01", "XA-SRV02" } }).ToList();
            var group = new GetXAWorkerGroupServerByName(new[] { "WG-SdkServers" });

            Assert.Equal(new[] { "XA-SRV01", "XA-SRV02" }, _runspace.ExecuteCommand(group).Select(s => s.ServerName).OrderBy(n => n));

            _runspace.ExecuteCommand(new RemoveXAWorkerGroupServerByName(new[] { "WG-SdkServers" }) { ServerNames = new[] { "XA-SRV02" } }).ToList();
            var left = Assert.Single(_runspace.ExecuteCommand(group));
            Assert.Equal("XA-SRV01", left.ServerName);
            Assert.Equal("WG-SdkServers", left.WorkerGroupName);
        }
    }
}
