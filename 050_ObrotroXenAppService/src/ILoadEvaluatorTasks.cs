using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Load Evaluator Loadevaluator Contracts

    /// <summary>
    /// Service contract for Get-XALoadEvaluator, Set-XALoadEvaluator, New-XALoadEvaluator, Remove-XALoadEvaluator.
    /// </summary>
    [ServiceContract]
    public interface ILoadEvaluatorTasks
    {
        /// <summary>
        /// Wrapper for Get-XALoadEvaluator; gets the values for any load evaluators in a farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetLoadEvaluatorResults GetLoadEvaluator(GetLoadEvaluatorParams input);

        /// <summary>
        /// Wrapper for Set-XALoadEvaluator; update specified load evaluators.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults SetLoadEvaluator(LoadEvaluatorTaskParams input);


        /// <summary>
        /// Wrapper for New-XALoadEvaluator; creates a new load evaluator.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults NewLoadEvaluator(LoadEvaluatorTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XALoadEvaluator; removes specified load evaluators.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveLoadEvaluator(LoadEvaluatorTaskParams input);

        /// <summary>
        /// Wrapper for AttachLoadEvaluator; adds or removes Load Evaluators from the target object.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults AttachLoadEvaluator(AttachLoadEvaluatorParams input);


        /// <summary>
        /// Wrapper for DuplicateLoadEvaluator; creates a new load evaluator copying the settings of the selected load evaluator.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults DuplicateLoadEvaluator(LoadEvaluatorTaskParams input);
    }
    #endregion
}
