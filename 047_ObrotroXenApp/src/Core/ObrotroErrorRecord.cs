/*
 * Builds PowerShell error records that carry a category, an exception and, in most constructors,
 * the message as ErrorDetails. When only one of category or exception is supplied, the other is
 * derived from it. Only the result-code constructor sets Result; the others funnel into the
 * five-argument constructor and leave Result at zero.
 */
using System;
using System.Management.Automation;

namespace Obrotro.XenApp.Core
{
    /// <summary>
    /// ErrorRecord with a numeric result code. The constructors either wrap a ObrotroException
    /// that carries the code, or pair a category with an exception of matching type.
    /// </summary>
    [Serializable]
    public class ObrotroErrorRecord : ErrorRecord
    {
        /// <summary>
        /// No ErrorDetails is set here, so the message reaches the record only through the
        /// ObrotroException.
        /// </summary>
        public ObrotroErrorRecord(int result, string message, string errorId, Object target, ErrorCategory errorCategory)
            : base(new ObrotroException(message, result), errorId, errorCategory, target)
        {
            this.Result = result;
        }

        /// <summary>
        /// The category comes from the exception's type, so an ArgumentNullException gives
        /// InvalidArgument.
        /// </summary>
        public ObrotroErrorRecord(Exception exception, string message, string errorId, Object target)
            : this(exception, message, errorId, target, ExceptionToErrorCategory(exception))
        { }

        /// <summary>
        /// The exception is built from the category, but the given category is still passed on:
        /// ObjectNotFound stays ObjectNotFound on the record even though its exception is an
        /// ArgumentException.
        /// </summary>
        public ObrotroErrorRecord(string message, string errorId, Object target, ErrorCategory errorCategory)
            : this(ErrorCategoryToException(errorCategory, message), message, errorId, target, errorCategory)
        {
            this.ErrorDetails = new ErrorDetails(message);
        }

        public ObrotroErrorRecord(Exception exception, string message, string errorId, Object target, ErrorCategory errorCategory)
            : base(exception, errorId, errorCategory, target)
        {
            this.ErrorDetails = new ErrorDetails(message);
        }

        /// <summary>
        /// Protected Serializable Constructor
        /// </summary>
        /// <param name="info">SerializationInfo.</param>
        /// <param name="context">StreamingContext.</param>
        protected ObrotroErrorRecord(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }

        public int Result { get; private set; }

        /// <summary>
        /// Tests run in order and the first match wins. OverflowException and DivideByZeroException
        /// derive from ArithmeticException and so give InvalidData; any unlisted type gives
        /// InvalidResult.
        /// </summary>
        private static ErrorCategory ExceptionToErrorCategory(Exception exception)
        {
            if (exception is System.ArgumentException)
                return ErrorCategory.InvalidArgument;
            else if ((exception is System.ArithmeticException))
                return ErrorCategory.InvalidData; // Specific exception: OverflowException -->ArithmeticException
            else if ((exception is System.InvalidOperationException))
                return ErrorCategory.InvalidOperation;
            else if ((exception is System.InvalidCastException))
                return ErrorCategory.InvalidType;
            else
                return ErrorCategory.InvalidResult; // Default exception
        }

        /// <summary>
        /// InvalidArgument and ObjectNotFound both give ArgumentException; any unlisted category
        /// gives InvalidOperationException.
        /// </summary>
        private static Exception ErrorCategoryToException(ErrorCategory error, string message)
        {
            if (error == ErrorCategory.InvalidArgument)
                return new System.ArgumentException(message);
            else if (error == ErrorCategory.InvalidData)
                return new System.ArithmeticException(message);
            else if (error == ErrorCategory.InvalidOperation)
                return new System.InvalidOperationException(message);
            else if (error == ErrorCategory.InvalidType)
                return new System.InvalidCastException(message);
            else if (error == ErrorCategory.ObjectNotFound)
                return new System.ArgumentException(message);
            else
                return new System.InvalidOperationException(message);
        }

        /// <summary>
        /// GetObjectData
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
