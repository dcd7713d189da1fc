/*
 * Failure cause whose description is whatever text the caller passes in.
 */
namespace Obrotro.CloudServices.ConnectivityCheck.Causes
{
    public class ExpectationFailureCause : Cause
    {

        public ExpectationFailureCause(string description)
        {
            Description = description;
        }
    }
}
