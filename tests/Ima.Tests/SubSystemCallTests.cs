using System.Linq;
using Obrotro.IMA;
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
    }
}
