using System.Collections.Generic;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    /// <summary>
    /// The server's errors per topic; an empty dictionary means every topic was taken.
    /// </summary>
    public sealed class TopicsSyncResponseModel
    {
        public IDictionary<string, List<string>> Errors { get; set; } = new Dictionary<string, List<string>>();
    }
}
