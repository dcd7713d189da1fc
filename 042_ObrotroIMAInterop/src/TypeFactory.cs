/*
 * Defines the parameterless delegate that TypeSeam calls to build an instance.
 */
namespace Obrotro.IMA.Interop
{
    internal delegate T TypeFactory<T>();
}
