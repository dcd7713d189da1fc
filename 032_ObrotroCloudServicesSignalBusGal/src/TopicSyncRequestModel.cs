namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    /// <summary>
    /// The whole topic list a subscriber listens to; it replaces what the server held before.
    /// </summary>
    public sealed class TopicSyncRequestModel
    {
        public string SubscriberId { get; set; }

        public string[] Topics { get; set; }
    }
}
