using System;

namespace Obrotro.IMA
{
    /// <summary>
    /// Exception class that is thrown when an IMA failure has occured.
    /// </summary>
    /// <remarks>
    /// This exception can be constructed with an error code, an IMAResult,
    /// a detail message or an inner exception.
    /// </remarks>
    public class IMAException : Exception
    {
        /// <summary>
        /// With no arguments, both the exception message and Result come from IMAResult.Failure, so
        /// Message and IMAMessage agree.
        /// </summary>
        public IMAException()
            : base(IMAResult.Failure.Message)
        {
            code = IMAResult.Failure;
        }

        /// <summary>
        /// Constructor that takes a detail message as a parameter.
        /// </summary>
        /// <param name="message">
        /// The detailed message. 
        /// </param>
        public IMAException(string message)
            : base(message)
        {
            code = IMAResult.Failure;
        }

        /// <summary>
        /// Constructor that takes an error code as a parameter.
        /// </summary>
        /// <param name="code">
        /// The error code.
        /// </param>
        public IMAException(int code)
            : base(new IMAResult(code).Message)
        {
            // The code is wrapped in an IMAResult twice, once for the base message and once for
            // Result. Both must be built from the same value or the two messages drift apart.
            this.code = new IMAResult(code);
        }

        /// <summary>
        /// Constructor which takes an error code and detailed message as parameters.
        /// </summary>
        /// <param name="code">
        /// The error code.
        /// </param>
        /// <param name="message">
        /// The detailed message.
        /// </param>
        public IMAException(int code, string message)
            : base(message)
        {
            // Message is the caller's text, but IMAMessage still reads from the code, so the two
            // can differ.
            this.code = new IMAResult(code);
        }

        /// <summary>
        /// Constructor that takes a Result as a parameter.
        /// </summary>
        /// <param name="value">
        /// The error code.
        /// </param>
        public IMAException(IMAResult value)
            : base(value.Message)
        {
            code = value;
        }

        /// <summary>
        /// Constructor which takes an result and detailed message as parameters.
        /// </summary>
        /// <param name="value">
        /// The error code.
        /// </param>
        /// <param name="message">
        /// The detailed message.
        /// </param>
        public IMAException(IMAResult value, string message)
            : base(message)
        {
            code = value;
        }

        /// <summary>
        /// Constructor which takes another exception.
        /// </summary>
        /// <param name="message">
        /// The detailed message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public IMAException(string message, Exception innerException)
            : base(message, innerException)
        {
            // The inner exception's result is not carried over; Result is always IMAResult.Failure
            // here.
            code = IMAResult.Failure;
        }

        /// <summary>
        /// The result code.
        /// </summary>
        public IMAResult Result
        {
            get
            {
                return code;
            }
        }

        /// <summary>
        /// The detail message.
        /// </summary>
        public string IMAMessage
        {
            get
            {
                // Reads the message of the stored result rather than Exception.Message, so a
                // detail message passed to a constructor never shows here.
                return code.Message;
            }
        }

        public static void ThrowIfError(int code)
        {
            // Only negative codes count as errors; zero and positive codes return without
            // throwing.
            if (code < 0)
            {
                throw new IMAException(code);
            }
        }

        public static void ThrowIfError(IMAResult val)
        {
            // Error detection is left to IMAResult.IsError, unlike the int overload, which only
            // tests the sign.
            if (val.IsError)
            {
                throw new IMAException(val);
            }
        }

        private IMAResult code;
    }
}
