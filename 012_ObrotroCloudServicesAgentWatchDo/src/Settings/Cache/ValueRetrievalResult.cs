using Obrotro.CloudServices.AgentFoundation.Common.Registry;

namespace Obrotro.CloudServices.AgentWatchDog.Settings.Cache
{
    //
    // Summary:
    //     Communuicate the status for retrieving and caching a value
    internal class ValueRetrievalResult
    {
        //
        // Summary:
        //     The result of an exception being thrown we dont want to alter the cache for either
        //     UpdateMemory/ClearCache()
        //
        // Returns:
        //     ValueRetrievalResult
        public static ValueRetrievalResult Error()
        {
            // Value stays null, so consumers' validation delegates see null for an error result.
            return new ValueRetrievalResult
            {
                State = ValueState.Error
            };
        }

        //
        // Summary:
        //     Gets or sets Value
        public object Value { get; set; }

        //
        // Summary:
        //     Gets or sets State
        public ValueState State { get; set; }
    }
}
