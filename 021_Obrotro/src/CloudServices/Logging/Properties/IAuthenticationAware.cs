/*
 * Contract for a component that accepts an AuthenticationProperties instance via Update.
 */
namespace Obrotro.CloudServices.Logging.Properties
{
    public interface IAuthenticationAware
    {
        void Update(AuthenticationProperties properties);
    }
}
