/*
 * Declares loading a RadeProfile from a named file.
 */
using Obrotro.Streaming.Profiles;

namespace Obrotro.IMA.Interop
{
    public interface IRadeProfileServices
    {
        RadeProfile LoadProfile(string fileName);
    }
}
