/*
 * Holds a snapshot of the messaging connection address and broker flag, and compares the current
 * snapshot with a newer one to decide whether the signal bus connection must be started or
 * stopped. The signal bus counts as enabled whenever the address is non-blank. Start and stop both
 * rely on HasConnectionStateChange. That method reports no change whenever both snapshots have the
 * broker enabled, even if the address differs.
 */
namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public class CloudConnectionState
    {
        public CloudConnectionState(string connectionAddress, bool isBrokerEnabled)
        {
            ConnectionAddress = connectionAddress;

            // A null, empty or whitespace-only address disables the signal bus.
            IsSignalBusEnabled = !string.IsNullOrWhiteSpace(connectionAddress);
            IsMessageBrokerEnabled = isBrokerEnabled;
        }

        public string ConnectionAddress { get; }

        public bool IsSignalBusEnabled { get; }

        public bool IsMessageBrokerEnabled { get; }

        /// <summary>
        /// If true it will ignore connection address and feature flags from GALNOZO when deciding
        /// if the signalbus connection should be started.
        /// </summary>
        public bool ShouldReconnectSignalBus{ get; set; } = false;

        /// <summary>
        /// Example: current ("a", broker off) and new ("a", broker on) with the signal bus enabled
        /// in both: the broker flag differs, so this returns true. ShouldReconnectSignalBus forces
        /// true whenever the new state is enabled.
        /// </summary>
        public bool ShouldStartSignalBusFor(CloudConnectionState newState)
        {
            if (!IsSignalBusEnabled && newState.IsSignalBusEnabled)
            {
                return true;
            }

            if (ShouldReconnectSignalBus && newState.IsSignalBusEnabled)
            {
                return true;
            }

            return newState.IsSignalBusEnabled && HasConnectionStateChange(newState);
        }
     
        /// <summary>
        /// Returns true when the signal bus goes from enabled to disabled, or stays enabled with a
        /// changed address or broker flag. A currently disabled state never needs a stop.
        /// </summary>
        public bool ShouldStopSignalBusFor(CloudConnectionState newState)
        {
            if (IsSignalBusEnabled && !newState.IsSignalBusEnabled)
            {
                return true;
            }

            return IsSignalBusEnabled && HasConnectionStateChange(newState);
        }

        public bool HasConnectionStateChange(CloudConnectionState newState)
        {
            // If the broker stays enabled, address differences are ignored.
            if(newState.IsMessageBrokerEnabled && IsMessageBrokerEnabled)
            {
                return false;
            }

            return HasConnectionAddressChanged(newState) || HasMessageBrokerStateChanged(newState);
        }

        private bool HasConnectionAddressChanged(CloudConnectionState newState)
        {
            return !string.Equals(ConnectionAddress, newState.ConnectionAddress, System.StringComparison.OrdinalIgnoreCase);
        }

        private bool HasMessageBrokerStateChanged(CloudConnectionState newState)
        {
            return IsMessageBrokerEnabled != newState.IsMessageBrokerEnabled;
        }
    }
}
