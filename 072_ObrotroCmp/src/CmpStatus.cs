namespace Obrotro.Cmp
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Obrotro.Cmp.Interop;

    /// <summary>
    /// Represents a CMP status.
    /// </summary>
    public class CmpStatus
    {
        /// <summary>
        /// The CMP status that triggered the error.
        /// </summary>
        private int status;

        /// <summary>
        /// Initializes a new instance of the <see cref="CmpStatus"/>
        /// class.
        /// </summary>
        /// <param name="result">
        /// The raw CMP result.
        /// </param>
        internal CmpStatus(int result)
        {
            this.status = result;
        }

        /// <summary>
        /// Gets the CMP component associated with the status code.
        /// </summary>
        /// <value>
        /// The CMP component.
        /// </value>
        public CmpComponent Component
        {
            get
            {
                try
                {
                    return GetComponent(this.status);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Unknown component ids map to Common instead of throwing from a property
                    // getter.
                    return CmpComponent.Common;
                }
            }
        }

        /// <summary>
        /// Gets the component identifier of the CMP status code.
        /// </summary>
        public int ComponentId
        {
            get
            {
                // This is an arithmetic shift, so codes with the sign bit set give negative
                // component ids.
                return this.status >> 16;
            }
        }

        /// <summary>
        /// Gets the corresponding .NET error identifier.
        /// </summary>
        public CmpError Error
        {
            get
            {
                CmpError? result = this.ToCmpNetErrorId();

                if (result != null)
                {
                    return result.Value;
                }
                else
                {
                    // NotFound stands in for any code that has no CmpError member.
                    return CmpError.NotFound;
                }
            }
        }

        /// <summary>
        /// Gets the error identifier.
        /// </summary>
        public int ErrorId
        {
            get
            {
                return this.status;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the status code indicates failure.
        /// </summary>
        public bool Failed
        {
            get { return !this.Success; }
        }

        /// <summary>
        /// Gets a value indicating whether the status code indicates success.
        /// </summary>
        public bool Success
        {
            get { return Succeeded(this.status); }
        }

        /// <summary>
        /// Gets a value indicating whether a CMPStatus value represents success or not.
        /// </summary>
        /// <param name="status">
        /// The value to check whether it means success or not.
        /// </param>
        internal static bool Succeeded(int status)
        {
            // Success is decided by the low 16 bits alone; for example, 0x00030000 succeeds for
            // component 3, while 0x00030001 fails.
            return (status & 0xffff) == 0;
        }

        /// <summary>
        /// Get the component associated with a CMP status.
        /// </summary>
        /// <param name="status">
        /// The status code to get the component from.
        /// </param>
        internal static CmpComponent GetComponent(int status)
        {
            int componentId = status >> 16;

            if (Enum.IsDefined(typeof(CmpComponent), componentId))
            {
                return (CmpComponent)componentId;
            }

            // Callers that need a fallback catch this exception, as the Component property does.
            throw new ArgumentOutOfRangeException("status");
        }

        /// <summary>
        /// Converts the value to a CmpNetErrorId.
        /// </summary>
        private CmpError? ToCmpNetErrorId()
        {
            if (Enum.IsDefined(typeof(CmpError), this.status))
            {
                return (CmpError)this.status;
            }
            
            return null;
        }
    }
}
