/*
 * Contract for a single Run step, implemented by RecoveryTaskScheduler.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.Temp
{
    public interface IRecoveryTaskScheduler
    {
        void Run();
    }
}
