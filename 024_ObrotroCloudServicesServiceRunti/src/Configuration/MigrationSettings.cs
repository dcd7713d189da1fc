using System;

namespace Obrotro.CloudServices.ServiceRuntime.Configuration
{
    /// <summary>
    /// Data migration settings read from the service configuration.
    /// </summary>
    public sealed class MigrationSettings : IMigrationSettings
    {
        /// <summary>
        /// Initilaizes a new instance of the <see cref="MigrationSettings"/> class.
        /// </summary>
        public MigrationSettings()
        {
            // Values are read once at construction, so a later configuration change needs a new
            // instance.
            Enabled = ServiceConfiguration.GetMigrationEnabled();
            TimeBudget = ServiceConfiguration.GetMigrationTimeBudget();
            ThrottlingDelay = ServiceConfiguration.GetMigrationThrottlingDelay();
            BatchSize = ServiceConfiguration.GetMigrationBatchSize();
            IgnoreMigrated = ServiceConfiguration.GetMigrationIgnoreMigrated();
        }

        /// <summary>
        /// Gets a value indicating whether migration is enabled.
        /// </summary>
        public bool Enabled { get; }

        /// <summary>
        /// Gets the time budget for the migration process.
        /// </summary>
        public TimeSpan TimeBudget { get; }

        /// <summary>
        /// Gets the delay between consecutive migration batches.
        /// </summary>
        public TimeSpan ThrottlingDelay { get; }

        /// <summary>
        /// Gets the number of records in each migration batch.
        /// </summary>
        public int BatchSize { get; }

        /// <summary>
        /// Gets a value indicating whether records marked as migrated are ignored.
        /// </summary>
        public bool IgnoreMigrated { get; }
    }
}
