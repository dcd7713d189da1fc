namespace Obrotro.CloudServices.AgentHub.Api.Migration
{
    /// <summary>
    /// Reports the schema version currently used for reads and writes, such as "1.0".
    /// </summary>
    public sealed class DataSchemaModel
    {
        /// <summary>
        /// Gets or sets the read/write version.
        /// </summary>
        public string ReadWriteVersion { get; set; }


        internal static DataSchemaModel Sample => new DataSchemaModel
        {
            ReadWriteVersion = "1.0",
        };
    }
}
