namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth
{
    /// <summary>
    /// Provider of signing key.
    /// </summary>
    public interface ISigningKeyProvider
    {
        /// <summary>
        /// Returns signing key.
        /// </summary>
        string GetSigningKey();
    }
}
