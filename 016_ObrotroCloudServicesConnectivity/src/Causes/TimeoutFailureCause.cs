/*
 * Timeout failure cause: a default (zero) TimeSpan gives the generic text, and any other value is
 * formatted as total seconds, e.g. 15 for 15 s.
 */
using System;
using Obrotro.CloudServices.ConnectivityCheck.Properties;

namespace Obrotro.CloudServices.ConnectivityCheck.Causes
{
    public class TimeoutFailureCause : Cause
    {
        public TimeoutFailureCause(TimeSpan timedOutAfter = default)
        {
            Description = timedOutAfter == default
                ? Resources.FailureCause_Timeout
                : string.Format(Resources.FailureCause_TimeoutDetailed, timedOutAfter.TotalSeconds);
        }
    }
}
