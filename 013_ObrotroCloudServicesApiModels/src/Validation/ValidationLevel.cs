/*
 * Two validation levels; WriteToLog is first, so it is the default value 0.
 */
namespace Obrotro.CloudServices.ApiModels.Validation
{
    public enum ValidationLevel
    {
        WriteToLog,
        ReturnBadRequest
    }
}
