/*
 * Public key list inside a proof of identity, with tenant mode and service profile.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
  internal struct PublicKeyCollection
  {
    public bool IsMultiTenantService { get; set; }

    public string ServiceProfile { get; set; }

    public List<string> Items { get; set; }
  }
}
