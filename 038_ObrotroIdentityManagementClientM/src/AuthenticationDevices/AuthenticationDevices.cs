/*
 * Holds a list of device strings, serialized under the property name devices.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.AuthenticationDevices
{

    public sealed class AuthenticationDevices
    {
        public IList<string> devices { get; set; }
    }
}
