/*
 * Base for check outcomes: the shared Success instance marks a pass and is compared by reference,
 * while subclasses set Description, which ToString returns.
 */
namespace Obrotro.CloudServices.ConnectivityCheck.Causes
{
    public abstract class Cause
    {
        public static readonly Cause Success = new ConnectivitySuccess();

        public string Description { get; protected set; }

        private sealed class ConnectivitySuccess : Cause
        {
        }

        protected Cause()
        {
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
