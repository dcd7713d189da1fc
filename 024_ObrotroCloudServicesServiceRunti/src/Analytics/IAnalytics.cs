/*
 * Event tracking contract that also exposes the organisation id.
 */
namespace Obrotro.CloudServices.ServiceRuntime.Analytics
{
    public interface IAnalytics
    {
        string OrgId { get; }

        void TrackEvent(string category, string action, string label, int? value = null);
    }
}
