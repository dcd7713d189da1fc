/*
 * Implements IScopeSave with a Save that does nothing at all.
 */
namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class NullScopeSave : IScopeSave
    {
        public void Save()
        {
        }
    }
}
