using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// This class provides static methods for common Task operations.
    /// </summary>
    public static class TaskHelper
    {
        /// <summary>
        /// Task that returns nothing.
        /// </summary>
        public static Task Empty { get; } = Task.FromResult<object>(null);
    }
}
