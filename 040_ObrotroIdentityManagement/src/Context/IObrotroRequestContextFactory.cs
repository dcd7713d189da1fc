/*
 * Declares the single operation that supplies an ObrotroRequestContext to callers.
 */
namespace Obrotro.IdentityManagement.Context
{
    public interface IObrotroRequestContextFactory
    {
        ObrotroRequestContext GetRequestContext();
    }
}
