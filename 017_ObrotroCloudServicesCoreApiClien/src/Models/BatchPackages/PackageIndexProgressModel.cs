/*
 * Wraps a single PackageIndexState value as a package's index progress.
 */
namespace Obrotro.CloudServices.Core.ApiClient.Models.BatchPackages
{
    public class PackageIndexProgressModel
    {
        public PackageIndexState State { get; set;  }
    }
}
