/*
 * Checks how IMA subsystem calls are turned into messages. One test checks that no two
 * IPersistentStore methods share a message code. The other checks that the GUID string in a
 * LogonNotify reply reaches the caller's arguments after the reply has been marshalled and rebuilt
 * from its buffer.
 */
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;
using Obrotro.IMA.SubSystems;
using Xunit;

namespace Ima.Tests
{
    public class SubSystemCallTests
    {
        [Fact]
        public void EachPersistentStoreCallIsSentUnderItsOwnMessageCode()
        {
            MessageCode[] codes = typeof(IPersistentStore).GetMethods().Select(EventHandlerAttribute.GetMessageCode).ToArray();

            Assert.Equal(codes.Length, codes.Distinct().Count());
        }

        [Fact]
        public void LogonNotifyHandsBackTheGuidTheFarmGenerated()
        {
            System.Reflection.MethodInfo method = typeof(ISessions).GetMethod("LogonNotify");
            EventMarshaller marshaller = EventMarshaller.SelectMarshaller(method, null);
            Message request = new Message(new BufferedMessageImpl(EventHandlerAttribute.GetMessageCode(method), 0x0100, null), 48);

            Message reply = marshaller.MarshalResponse(IMAResult.Success, new object[] { 2u, "{5B0E3A61-0C5D-4E59-9C1A-2F1B7A3D9E44}" }, 0, request);
            // The reply is rebuilt from nothing but its code, version and raw buffer, as a
            // receiving process would see it, before it is unmarshalled into args.
            Message received = new Message(new BufferedMessageImpl(reply.MessageCode, reply.Version, reply.Impl.GetBuffer()), 48);
            object[] args = { 2u, "" };
            marshaller.UnMarshalResponse(args, 0, received);

            Assert.Equal("{5B0E3A61-0C5D-4E59-9C1A-2F1B7A3D9E44}", args[1]);
        }
    }
}
