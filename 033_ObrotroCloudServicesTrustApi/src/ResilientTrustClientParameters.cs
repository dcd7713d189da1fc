namespace Obrotro.CloudServices.Trust.Api
{
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Obrotro.CloudServices.Resilience.FaultHandling.Client;
using Obrotro.CloudServices.Resilience.FaultHandling.Http.Strategy;

/// <summary>
/// Holds the parameters for communication with Trust Api
/// </summary>
public sealed class ResilientTrustClientParameters : IResilientServiceClientParameters, IResiliencyStrategyPolicy
{
    /// <summary>
    /// Collection of default HTTP status codes that cause a failover to the fallback URIs
    /// </summary>
    private static readonly HttpStatusCode[] DefaultFailOverStatusCodes = 
    {
        HttpStatusCode.InternalServerError,
        HttpStatusCode.ServiceUnavailable
    };

    /// <summary>
    /// Creates a new instance of ResilientTrustClientParameters
    /// </summary>
    /// <param name="preferredUri">Primary (preferred) Target</param>
    /// <param name="fallbackUris">A enumerable of fallback URIs to use in case the primary target cannot be reached</param>
    public ResilientTrustClientParameters(Uri preferredUri, IEnumerable<Uri> fallbackUris)
    {
        // Only the constructor checks for null; the public setters accept null and skip this
        // check.
        PreferredUri = preferredUri ?? throw new ArgumentNullException(nameof(preferredUri));
        // ToList copies the sequence once, so later changes to the caller's collection or a lazy
        // query are not seen here; an empty sequence is allowed and leaves no fallbacks.
        FallbackUris = (fallbackUris ?? throw new ArgumentNullException(nameof(fallbackUris))).ToList();
        // Defaults: a failing address is avoided for five minutes, and the tenth transient
        // violation (with resiliency enabled) triggers failover.
        BreakDuration = TimeSpan.FromMinutes(5);
        AllowedViolationCount = 10;
        Enabled = true;
        // Wrapping the shared static array in an ArraySegment exposes it only as a read-only list,
        // so callers cannot cast it back and change the defaults seen by every instance.
        FailOverStatusCodes = new ArraySegment<HttpStatusCode>(DefaultFailOverStatusCodes);
    }

    /// <summary>
    /// Gets or sets the number of allowed transient violations before a failover attempt is made to a fallback URL
    /// </summary>
    public int AllowedViolationCount
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the duration of a breaker for an unsuccessful URL
    /// </summary>
    public TimeSpan BreakDuration
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets whether resiliency is enabled
    /// </summary>
    public bool Enabled
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the HTTP result codes that indicate failover (switch to an alternative URI)
    /// </summary>
    public IReadOnlyList<HttpStatusCode> FailOverStatusCodes
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the fallback URIs to be used in case the primary one cannot be reached
    /// </summary>
    public IReadOnlyList<Uri> FallbackUris
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the preferred (primary) URI
    /// </summary>
    public Uri PreferredUri
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets whether to use longest delay interval when back off strategy is used
    /// </summary>
    public bool UseDistinctStrategy
    {
        // Not set by the constructor, so it starts as false.
        get;
        set;
    }
}
}
