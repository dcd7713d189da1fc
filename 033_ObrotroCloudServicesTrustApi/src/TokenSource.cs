/*
 * Token origins Cws and Cas, numbered 0 and 1 by declaration order, with Undefined set apart at
 * int.MaxValue.
 */
namespace Obrotro.CloudServices.Trust.Api
{
    public enum TokenSource
    {
        Cws,
        Cas,
        Undefined = int.MaxValue,
    }
}
