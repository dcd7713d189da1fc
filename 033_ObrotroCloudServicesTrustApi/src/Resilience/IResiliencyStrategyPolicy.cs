namespace Obrotro.CloudServices.Resilience.FaultHandling.Http.Strategy
{
    using System;
    using System.Collections.Generic;
    using System.Net;

    /// <summary>
    /// When a resilient client fails over: after AllowedViolationCount responses with one of
    /// FailOverStatusCodes, an address is avoided for BreakDuration.
    /// </summary>
    public interface IResiliencyStrategyPolicy
    {
        bool Enabled { get; }

        int AllowedViolationCount { get; }

        TimeSpan BreakDuration { get; }

        IReadOnlyList<HttpStatusCode> FailOverStatusCodes { get; }

        bool UseDistinctStrategy { get; }
    }
}
