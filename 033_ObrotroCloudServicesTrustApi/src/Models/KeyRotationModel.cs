/*
 * Names the customer, service and instance that a TriggerKeyRotation call targets.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class KeyRotationModel
    {
        public string Customer { get; set; }

        public string Service { get; set; }

        public string Instance { get; set; }
    }
}
