/*
 * Package formats; Bundle is 0 and the default, Undefined is Int32.MaxValue.
 */
using System;
namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public enum PackageType
    {
        Bundle,
        Msi,
        Undefined = Int32.MaxValue
    }
}
