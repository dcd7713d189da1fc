/*
 * WCF contract with a single Ping operation returning a Boolean.
 */
using System;
using System.ServiceModel;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    [ServiceContract]
    public interface IPing
    {
        [OperationContract]
        Boolean Ping();
    }
}
