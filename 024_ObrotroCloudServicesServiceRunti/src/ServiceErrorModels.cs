using Newtonsoft.Json;

namespace Obrotro.CloudServices.ServiceRuntime
{
    /// <summary>
    /// The standard error body of a service response: { "Error": { ... } }.
    /// </summary>
    public sealed class Error<T>
    {
        public Error(T error)
        {
            Value = error;
        }

        [JsonProperty("Error")]
        public T Value { get; }
    }

    /// <summary>
    /// Describes an error by its type and message: { "Type": ..., "Message": ... }.
    /// </summary>
    public sealed class Descriptor<T1, T2>
    {
        public Descriptor(T1 type, T2 message)
        {
            Type = type;
            Message = message;
        }

        public T1 Type { get; }

        public T2 Message { get; }
    }
}
