/*
 * Job states numbered 0 to 3, with Undefined set apart at int.MaxValue.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public enum RefreshJobState
    {
        NotStarted,
        InProgress,
        Disabled,
        Done,
        Undefined = int.MaxValue
    }
}
