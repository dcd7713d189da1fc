/*
 * Numbers application states as unsigned 32-bit codes from zero to four, with None as zero.
 */
namespace Obrotro.IMA
{
    public enum AppState : uint
    {
        Active = 1,
        Lingering = 2,
        None = 0,
        NoApps = 4,
        Prelaunch = 3
    }
}
