/*
 * Read-only migration settings: enable flag, time budget, throttling delay, batch size and
 * IgnoreMigrated.
 */
using System;
namespace Obrotro.CloudServices.ServiceRuntime.Configuration
{
    public interface IMigrationSettings
    {
        bool Enabled { get; }
        TimeSpan TimeBudget { get; }
        TimeSpan ThrottlingDelay { get; }
        int BatchSize { get; }
        bool IgnoreMigrated { get; }
    }
}
