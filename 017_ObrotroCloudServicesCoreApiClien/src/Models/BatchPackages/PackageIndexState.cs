/*
 * Three-stage progress enum: InProgress is 1, Done is 2, and Undefined is int.MaxValue.
 */
namespace Obrotro.CloudServices.Core.ApiClient.Models.BatchPackages
{
    public enum PackageIndexState
    {
        NotStarted = 0,
        InProgress,
        Done,
        Undefined = int.MaxValue
    }
}
