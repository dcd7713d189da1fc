namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    /// <summary>
    /// Represents wrapper class that holds Value and Error in case of failure(s) happens while fetching data.
    /// </summary>
    /// <typeparam name="T">The type of the result value.</typeparam>
    public sealed class ErrorOr<T> where T : class
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorOr{T}"/> class.
        /// </summary>
        public ErrorOr()
        {
            // T is constrained to reference types, so this is null until a value is set.
            this.Value = default(T);
            // HasError is true only for a non-empty Error, so success needs Error left null or
            // empty and any text marks failure.
            this.Error = string.Empty;
        }

        /// <summary>
        /// Gets or sets the value or null if value not found while fetching data.
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// Gets or sets the error string or empty string.
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Gets a value indicating whether get has error or not.
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(this.Error);
    }
}
