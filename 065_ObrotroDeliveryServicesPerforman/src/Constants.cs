/*
 * Holds the instance-name length cap and a base-name suffix string.
 */
namespace Obrotro.DeliveryServices.PerformanceCounters
{
    public static class Constants
    {
        public const int MAX_INSTANCE_NAME_LENGTH = 123;
        public const string BASE_NAME_POSTFIX = "Base";
    }
}
