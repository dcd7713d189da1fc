using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Galnozo;

namespace Obrotro.CloudServices.MessageBroker.Interfaces
{
    /// <summary>
    /// Provides ISignalBusHostKernel objects on demand.
    /// </summary>
    /// <remarks>
    /// This class exists to abstract away both a constructor and specific types relating the
    /// SignalBus so that we could hypothetically switch out different SignalBus providers in the
    /// future (if necessary).
    /// </remarks>
    public interface ISignalBusHostKernelFactory
    {
        /// <summary>
        /// Creates a new SignalBusHostKernel object and wires it up to the onTopicNotFound callback.
        /// </summary>
        /// <param name="onTopicNotFound">The method to call when the SignalBus tells us that an
        /// invalid / non-existent topic was passed to a SignalBusEndpoint method.</param>
        /// <returns>A ISignalBusHostKernel2, ready for use.</returns>
        ISignalBusHostKernel2 Create(Func<string, Task> onTopicNotFound);
    }
}
