namespace Obrotro.CloudServices.Resilience.FaultHandling.Client
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Where a resilient service client sends its requests: the preferred address first, then the
    /// fallbacks in order.
    /// </summary>
    public interface IResilientServiceClientParameters
    {
        Uri PreferredUri { get; }

        IReadOnlyList<Uri> FallbackUris { get; }
    }
}
