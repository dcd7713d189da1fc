/*
 * Contract that maps one upgrade code to its list of product codes.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.WindowsInstaller.Registry
{
    public interface IProductCodeHelper
    {
        IList<System.Guid> GetProductCodes(System.Guid upgradeCode);
    }
}
