/*
 * A signal bus connection that also exposes its connection headers as key/value pairs.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public interface IMultiplexingTransportLayer : ISignalBusConnection, IDisposable
    {
        IDictionary<string, string> GetConnectionHeaders();
    }
}
