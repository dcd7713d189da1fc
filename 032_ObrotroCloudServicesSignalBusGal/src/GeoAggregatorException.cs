/*
 * Exception with only a message, thrown by GeoAggregator when a geo lookup cannot supply a
 * subscriber id.
 */
using System;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public class GeoAggregatorException : Exception
    {
        public GeoAggregatorException(string message)
            : base(message)
        {
        }
    }
}
