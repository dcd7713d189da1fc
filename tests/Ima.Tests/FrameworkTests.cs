/*
 * Tests the message framework. A record is written to a Message and read back from a copy of its
 * buffer, and a stream cut short is refused. It also checks which results count as errors, copying
 * and packing directory entries, and how a printer settings buffer is rebuilt. A method marked
 * NoImaResult is dispatched through a SubSystem and read back with a custom marshaller. AppObject,
 * ICounter and Counter at the end exist only for these tests.
 */
using System.IO;
using System.Linq;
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
            // User and User.Info are used right after construction without being assigned, so a
            // new record already holds them.
            admin.User.Info.Privileges = new uint[] { 3, 9 };
            admin.Folders = new[] { new ImaFolderTask { FolderUid = 42, TaskArray = new uint[] { 1 } } };

            // The null buffer starts an empty message for writing; the same code, version and 48
            // are used again on the reading side.
            Message request = new Message(new BufferedMessageImpl(new MessageCode(SubSystemId.AdminTool, 90), 0x0100, null), 48);
            request.Writer.Write(IMAResult.Success);
            // The result is written before the record, and the reader has to take them in that
            // order.
            request.Writer.Write(typeof(ImaAdminEnumInfo), admin);
            // A new message built from the written bytes, with the same code and version, takes
            // the place of sending them.
            Message received = new Message(new BufferedMessageImpl(request.MessageCode, request.Version, request.Impl.GetBuffer()), 48);

            Assert.Equal(IMAResult.Success, received.Reader.Read<IMAResult>());
            ImaAdminEnumInfo copy = received.Reader.Read<ImaAdminEnumInfo>();
            Assert.Equal(admin.Uid, copy.Uid);
            Assert.Equal(@"DOM\jane", copy.User.UserDN);
            // FriendlyName was never set and comes back null, not as an empty string.
            Assert.Null(copy.User.FriendlyName);
            Assert.Equal(new uint[] { 3, 9 }, copy.User.Info.Privileges);
            Assert.Equal(42UL, copy.Folders[0].FolderUid);
        }

        [Fact]
        public void MessageShorterThanItsLengthIsRejected()
        {
            // "farm" is written with its length, then the last 4 bytes are cut off, so the stated
            // length runs past the data and ReadString throws instead of returning a short string.
            MemoryStream stream = new MemoryStream();
            new MessageWriter(stream).Write("farm");
            byte[] cut = new byte[stream.Length - 4];
            System.Array.Copy(stream.ToArray(), cut, cut.Length);

            Assert.Throws<EndOfStreamException>(() => new MessageReader(new MemoryStream(cut)).ReadString());
        }

        [Fact]
        public void OnlyResultsWithTheErrorBitAreErrors()
        {
            // OperationIncomplete is not an error while MoreItems is, so the error bit decides and
            // not the meaning of the name.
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

            // The copy constructor has to carry over ObjectClass, ContextId and each attribute's
            // values.
            DirectoryEntry copy = new DirectoryEntry(entry);

            Assert.Equal("appentry", copy.ObjectClass);
            Assert.Equal(7u, copy.ContextId);
            Assert.Equal(new object[] { 5u, 8u }, copy.Attributes["launchTimes"].Values.ToArray());
        }

        [Fact]
        public void ObjectWithAnUnsetArrayIsPacked()
        {
            // LaunchTimes is left null, and Pack still makes a "LaunchTimes" attribute with zero
            // values instead of skipping it or throwing.
            DirectoryEntry entry = new AppObject { DistinguishedName = "apps/word" }.Pack();

            Assert.Equal(0, entry.Attributes["LaunchTimes"].ValueCount);
        }

        [Fact]
        public void PrinterSettingsKeepTheDriverBytesAfterAShortPublicPart()
        {
            // 156 public bytes followed by 100 driver bytes; the driver bytes are filled with 0xAB
            // so they can be followed.
            byte[] received = new byte[156 + 100];
            received[68] = 156; // dmSize
            received[70] = 100; // dmDriverExtra
            for (int i = 156; i < received.Length; i++)
                received[i] = 0xAB;
            PrinterDevMode devMode = new PrinterDevMode();
            devMode.FromByteArray(received);

            devMode.UpdateByteArray();

            // The rebuilt buffer is 220 public bytes plus the same 100 driver bytes (320 in all),
            // and every byte from index 220 on is 0xAB, so the driver part moved from offset 156
            // to 220.
            Assert.Equal(220 + 100, devMode.Buffer.Length);
            Assert.All(devMode.Buffer.Skip(220), b => Assert.Equal(0xAB, b));
        }

        [Fact]
        public void NoImaResultReplyIsReadBackByTheCustomMarshaller()
        {
            // The message code comes from GetCount's EventHandler attribute, and the request
            // carries no arguments.
            System.Reflection.MethodInfo method = typeof(ICounter).GetMethod("GetCount");
            Message request = new Message(new BufferedMessageImpl(EventHandlerAttribute.GetMessageCode(method), 0x0100, null), 48);

            // HandleMessage dispatches the request to Counter.GetCount and returns the reply.
            Message reply = new Counter().HandleMessage(request);
            Message received = new Message(new BufferedMessageImpl(reply.MessageCode, reply.Version, reply.Impl.GetBuffer()), 48);

            // The marshaller chosen from GetCount's attributes must read back the 5 that GetCount
            // returned.
            Assert.Equal(5u, EventMarshaller.SelectMarshaller(method, null).UnMarshalResponse(new object[0], 0, received));
        }
    }

    /// <summary>
    /// Uses the same class name "appentry" that the directory entry test sets by hand.
    /// </summary>
    [DirectoryObjectClass("appentry")]
    public class AppObject : DirectoryObject
    {
        [DirectoryAttribute(DirectoryAttributeType.UInt32)]
        public uint[] LaunchTimes { get; set; }
    }

    /// <summary>
    /// Event id 7, best routing, no result code and a custom marshaller, so the dispatch test above
    /// goes through each of these attributes.
    /// </summary>
    [SubSystemInterface(SubSystemId.Runtime)]
    public interface ICounter
    {
        [EventHandler(7, Routing = EventRouting.Best)]
        [NoImaResult]
        [CustomEventMarshaller(typeof(ImaCustomMarshaller))]
        uint GetCount();
    }

    public sealed class Counter : SubSystem, ICounter
    {
        public uint GetCount()
        {
            return 5;
        }
    }
}
