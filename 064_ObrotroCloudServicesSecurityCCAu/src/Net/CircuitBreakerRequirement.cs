using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.CloudServices.Security.CCAuth.Net
{
    /// <summary>
    /// Controls how circuit breaker used for Obrotro Cloud can behave.
    /// </summary>
    public struct CircuitBreakerRequirement
    {
        /// <summary>
        /// Maximum number of failures for circuit breaker transition from CLOSED to OPEN state.
        /// </summary>
        public int? FailureThreshold { get; set; }
        
        /// <summary>
        /// Number of successful test requests before circuit breaker transition from HALF-OPEN to CLOSED state.
        /// </summary>
        public int? SuccessThreshold { get; set; }
        
        /// <summary>
        /// Timespan to hold the circuit braker in OPEN state before transition to HALF-OPEN state.
        /// </summary>
        public TimeSpan? ResetTimeout { get; set; }
        
        /// <summary>
        /// List of services for which we will allow to bypass circuit breaker check.
        /// </summary>
        public IList<string> ClosedServices { get; set; }
    }
}
