/*
 * Builds PowerShell ErrorRecords from a numeric result code, from an exception, or from only a
 * message and category. Constructors that lack a category derive it from the exception type. The
 * message-only constructor creates an exception from the category and then chains to the
 * five-argument exception constructor, which attaches the message as ErrorDetails. The result-code
 * constructor wraps the code in a ObrotroException instead and sets no ErrorDetails.
 */
using System;
using System.Runtime.Serialization;
using System.Management.Automation;
using System.Security;
using System.Security.Permissions;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    [Serializable]
    public class ObrotroErrorRecord : ErrorRecord
    {
        /// <summary>
        /// Wraps the numeric result in a ObrotroException. Only this constructor sets Result; the
        /// others leave it at 0.
        /// </summary>
        public ObrotroErrorRecord(int result, string message, string errorId, object target, ErrorCategory errorCategory)
            : base(new ObrotroException(message, result), errorId, errorCategory, target)
        {
            Result = result;
        }

        public ObrotroErrorRecord(Exception exception, string message, string errorId, object target)
            : this(exception, message, errorId, target, ExceptionToErrorCategory(exception))
        {

        }

        /// <summary>
        /// Example: category InvalidArgument with message "bad name" builds an
        /// ArgumentException("bad name") and a record whose category is InvalidArgument.
        /// </summary>
        public ObrotroErrorRecord(string message, string errorId, object target, ErrorCategory errorCategory)
            : this(ErrorCategoryToException(errorCategory, message), message, errorId, target, errorCategory)
        {
            this.ErrorDetails = new ErrorDetails(message);
        }

        public ObrotroErrorRecord(Exception exception, string message, string errorId, object target, ErrorCategory errorCategory)
            : base(exception, errorId, errorCategory, target)
        {
            this.ErrorDetails = new ErrorDetails(message);
        }

        protected ObrotroErrorRecord(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        public int Result { get; private set; }

        /// <summary>
        /// The types are tested in order, so a subclass follows its base: ArgumentNullException
        /// gives InvalidArgument. Anything unmatched, including a null exception, gives
        /// InvalidResult.
        /// </summary>
        private static ErrorCategory ExceptionToErrorCategory(Exception exception)
        {
            if (exception is ArgumentException)
            {
                return ErrorCategory.InvalidArgument;
            }
            else if (exception is ArithmeticException)
            {
                return ErrorCategory.InvalidData;
            }
            else if (exception is InvalidOperationException)
            {
                return ErrorCategory.InvalidOperation;
            }
            else if (exception is InvalidCastException)
            {
                return ErrorCategory.InvalidType;
            }
            else
            {
                return ErrorCategory.InvalidResult;
            }
        }

        /// <summary>
        /// This only picks an exception type; the record keeps the category it was given. Example:
        /// ObjectNotFound yields an ArgumentException, yet the record built by the message-only
        /// constructor still reports ObjectNotFound rather than InvalidArgument. Unlisted
        /// categories yield InvalidOperationException.
        /// </summary>
        private static Exception ErrorCategoryToException(ErrorCategory error, string message)
        {
            switch (error)
            {
                case ErrorCategory.InvalidArgument:
                    return new ArgumentException(message);
                case ErrorCategory.InvalidData:
                    return new ArithmeticException(message);
                case ErrorCategory.InvalidOperation:
                    return new InvalidOperationException(message);
                case ErrorCategory.InvalidType:
                    return new InvalidCastException(message);
                case ErrorCategory.ObjectNotFound:
                    return new ArgumentException(message);
                default:
                    return new InvalidOperationException(message);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
