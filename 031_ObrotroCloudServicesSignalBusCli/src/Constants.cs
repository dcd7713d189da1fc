/*
 * Holds two shared read-only string literals that other code can compare against.
 */
namespace Obrotro.CloudServices.SignalBus.Client
{
    public static class Constants
    {
        public static readonly string EndOfStreamLiteral = "eos";
        public static readonly string ResetLiteral = "rst";
    }
}
