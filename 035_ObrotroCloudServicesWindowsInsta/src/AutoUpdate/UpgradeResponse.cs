/*
 * Immutable result of an upgrade attempt that pairs a status with an optional message, both set
 * once in the constructor.
 */
namespace Obrotro.CloudServices.WindowsInstaller.AutoUpdate
{
    public class UpgradeResponse
    {
        public UpgradeResponse(UpgradeStatus status, string message = null )
        {
            Status = status;
            Message = message;
        }

        public UpgradeStatus Status { get; }
        public string Message { get; }

        public override string ToString()
        {
            // Interpolation prints a null message as empty text, so a status-only response reads
            // "Status=Success Message=".
            return $"Status={Status} Message={Message}";
        }
    }
}
