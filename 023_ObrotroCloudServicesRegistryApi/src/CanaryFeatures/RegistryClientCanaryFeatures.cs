/*
 * Holds integer rollout levels for canary features, with NoOne and Test below OptIn at zero, plus
 * the customer option enum.
 */
namespace Obrotro.CloudServices.Registry.Api.CanaryFeatures
{
    public static class FeatureStates
    {
        public const int NoOne = -2;
        public const int Test = -1;
        public const int OptIn = 0;
        public const int EveryOne = 100;
    }

    public enum FeatureCustomerOptions
    {
        OptIn,
        OptOut,
        Normal,
        Test,
        Undefined = int.MaxValue
    }
}
