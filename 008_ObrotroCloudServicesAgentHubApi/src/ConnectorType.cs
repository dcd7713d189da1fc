using System;

namespace Obrotro.CloudServices.AgentHub.Api
{
    /// <summary>
    /// The HealthData API uses one value for a given connector. The most specific is the one to use.
    /// The LocalNetworkManagement is a guide used by components to determine what their behaviour should be.
    /// </summary>
    public enum ConnectorType
    {
        /// <summary>
        /// Windows is 0 and Unified is 1 implicitly.
        /// </summary>
        Windows,
        Unified,
        All, // query value for every connector type (EdgeServerQueryModel)
        /// <summary>
        /// Int32.MaxValue keeps the sentinel clear of any value added later.
        /// </summary>
        Undefined = Int32.MaxValue // temporary until Cloudbridge sends it
    }

    /// <summary>
    /// Relevant information to install the appropriate manifest.
    /// </summary>
    public enum ConnectorUseCaseType
    {
        /// <summary>
        /// Implicit values 0 and 1.
        /// </summary>
        Base,
        Optional
    }
}
