/*
 * Exception that carries the geo whose topic sync failed, alongside the message.
 */
using System;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public class MessagingGeoConnectionException : Exception
    {
        public MessagingGeoConnectionException(string message, string geo) : base(message)
        {
            Geo = geo;
        }

        public string Geo { get; }
    }
}
