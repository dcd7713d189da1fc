using System.IO;
using Obrotro.IMA;
using Obrotro.IMA.Framework;
using Obrotro.IMA.PersistentStore;
using Xunit;

namespace Ima.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void RecordSurvivesMessageWriteAndRead()
        {
            ImaAdminEnumInfo admin = new ImaAdminEnumInfo { Uid = 0x0001001600000002UL };
            admin.User.UserDN = @"DOM\jane";
            admin.User.Info.Privileges = new uint[] { 3, 9 };
            admin.Folders = new[] { new ImaFolderTask { FolderUid = 42, TaskArray = new uint[] { 1 } } };

            Message request = new Message(new BufferedMessageImpl(new MessageCode(SubSystemId.AdminTool, 90), 0x0100, null), 48);
            request.Writer.Write(IMAResult.Success);
            request.Writer.Write(typeof(ImaAdminEnumInfo), admin);
            Message received = new Message(new BufferedMessageImpl(request.MessageCode, request.Version, request.Impl.GetBuffer()), 48);

            Assert.Equal(IMAResult.Success, received.Reader.Read<IMAResult>());
            ImaAdminEnumInfo copy = received.Reader.Read<ImaAdminEnumInfo>();
            Assert.Equal(admin.Uid, copy.Uid);
            Assert.Equal(@"DOM\jane", copy.User.UserDN);
            Assert.Null(copy.User.FriendlyName);
            Assert.Equal(new uint[] { 3, 9 }, copy.User.Info.Privileges);
            Assert.Equal(42UL, copy.Folders[0].FolderUid);
        }

        [Fact]
        public void MessageShorterThanItsLengthIsRejected()
        {
            MemoryStream stream = new MemoryStream();
            new MessageWriter(stream).Write("farm");
            byte[] cut = new byte[stream.Length - 4];
            System.Array.Copy(stream.ToArray(), cut, cut.Length);

            Assert.Throws<EndOfStreamException>(() => new MessageReader(new MemoryStream(cut)).ReadString());
        }

        [Fact]
        public void OnlyResultsWithTheErrorBitAreErrors()
        {
            Assert.False(ImaUtil.ImaResultOperationIncomplete.IsError);
            Assert.True(ImaUtil.ImaResultMoreItems.IsError);
            Assert.Equal(IMAResult.EntryNotFound, ImaUtil.ImaResultEntryNotFound);
        }

        [Fact]
        public void DirectoryEntryCopyKeepsItsAttributes()
        {
            DirectoryEntry entry = new DirectoryEntry(7, "apps/word");
            entry.ObjectClass = "appentry";
            entry.Attributes["launchTimes"] = new DirectoryAttribute("launchTimes", DirectoryAttributeType.UInt32, false, new object[] { 5u, 8u });

            DirectoryEntry copy = new DirectoryEntry(entry);

            Assert.Equal("appentry", copy.ObjectClass);
            Assert.Equal(7u, copy.ContextId);
            Assert.Equal(new object[] { 5u, 8u }, copy.Attributes["launchTimes"].Values.ToArray());
        }
    }
}
