/*
 * Runs four agent helpers against real temporary files and the per-run state that TestEnvironment
 * sets up. The first two tests check FileSystemHelper: reading a file inside a root folder,
 * refusing a path that leaves the root, and reporting Unix mode bits as access rules. The third
 * writes event log entries and reads them back through a source and level filter. The fourth
 * checks that a lazy UpdatingCache item runs its update delegate on the first read.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.EventViewer;
using Obrotro.CloudServices.AgentFoundation.Common.FileSystem;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.UpdatingCache;
using Xunit;

namespace AgentFoundation.Tests
{
    public class FoundationTests
    {
        [Fact]
        public async Task FileSystemHelper_ReadsInsideRoot_AndRefusesPathsOutsideIt()
        {
            // CreateTempSubdirectory makes a new folder with a unique name, so repeated runs never
            // find an older agent.log.
            var root = Directory.CreateTempSubdirectory("fs-root").FullName;
            File.WriteAllText(Path.Combine(root, "agent.log"), "started");
            // The outside file sits next to root and takes its name from root, so "../<name>"
            // relative to root points at it. For example, root /tmp/fs-rootAB12 gives
            // /tmp/fs-rootAB12-outside.txt.
            var outside = Path.Combine(Path.GetDirectoryName(root), Path.GetFileName(root) + "-outside.txt");
            File.WriteAllText(outside, "keep");

            var content = await FileSystemHelper.GetContent(root, "agent.log");
            var delete = FileSystemHelper.Delete(root, Path.Combine("..", Path.GetFileName(outside)));

            Assert.Equal("started", Assert.Single(content.Message));
            Assert.Equal(FileSystemOperationResult.Error, delete.OperationResult);
            Assert.Contains("outside the root path", (string)Assert.Single(delete.Message));
            // The file must still exist, which shows the path was refused before anything was
            // deleted.
            Assert.True(File.Exists(outside));
        }

        [Fact]
        public void FileSystemHelper_ListsTheOwnerGroupAndOthersOfTheModeAsRules()
        {
            var root = Directory.CreateTempSubdirectory("fs-acl").FullName;
            var file = Path.Combine(root, "agent.log");
            File.WriteAllText(file, "started");
            // Mode 0640 gives the owner read and write, the group read and others nothing. The
            // test expects exactly two rules, so the empty "others" class yields no rule.
            File.SetUnixFileMode(file, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.GroupRead);

            var result = FileSystemHelper.ListPermissions(root, "agent.log");

            Assert.Equal(FileSystemOperationResult.Success, result.OperationResult);
            var rules = result.Message.Select(r => Newtonsoft.Json.JsonConvert.SerializeObject(r)).ToList();
            Assert.Equal(2, rules.Count);
            // The rule is compared as exact JSON, so the property order and the flag text "Write,
            // Read" both have to match.
            Assert.Equal("{\"PermissionType\":\"Allow\",\"User\":\"" + Environment.UserName + "\",\"AccessType\":\"Write, Read\",\"Inherited\":false}", rules[0]);
            Assert.Contains("\"AccessType\":\"Read\"", rules[1]);
        }

        [Fact]
        public void EventViewerHelper_WritesEntry_AndFindsItBySourceAndLevel()
        {
            var write = EventViewerHelper.SetEventViewerEntries(new EventViewerCommand
            {
                LogName = "Application", Source = "AgentWatchDog", Level = "warning", EventId = 7, Message = "disk low"
            });
            // This entry has the same log and event id but a different source and level, so the
            // filtered read must leave it out.
            EventViewerHelper.SetEventViewerEntries(new EventViewerCommand
            {
                LogName = "Application", Source = "AgentSystem", Level = "error", EventId = 7, Message = "other"
            });

            // The source and level are spelled in a different case from the written entry, so the
            // test expects the filter to ignore case.
            var read = EventViewerHelper.GetEventViewerEntries(new EventViewerCommand
            {
                LogName = "Application", Days = 1, Source = "agentwatchdog", Level = "Warning"
            });

            Assert.Equal(EventViewerOperationResult.Success, write.OperationResult);
            Assert.Equal(EventViewerOperationResult.Success, read.OperationResult);
            // Assert.Single depends on the per-run Windows state folder; entries left by earlier
            // runs would add extra matches.
            Assert.Equal("disk low", Assert.Single(read.Value).Message);
        }

        [Fact]
        public void UpdatingCache_LazyItem_IsUpdatedOnFirstRead()
        {
            using var stop = new CancellationTokenSource();
            var cache = new UpdatingCache<string, int>(new UpdatingCacheSettings { MinimumPollSeconds = 60 }, stop.Token);
            var settings = new UpdatingCacheItemSettings<string, int>
            {
                UpdateAsyncDelegate = (key, old, token) => Task.FromResult(Tuple.Create(true, 42)),
            };
            // The item starts at 1 and is lazy. The test expects the first TryGetValue to run the
            // delegate and return 42, not the initial 1.
            cache.TryAdd(new UpdatingCacheItem<string, int>("answer", 1, settings, isLazy: true));

            Assert.True(cache.TryGetValue("answer", out var value));
            Assert.Equal(42, value);
            stop.Cancel();
        }
    }
}
