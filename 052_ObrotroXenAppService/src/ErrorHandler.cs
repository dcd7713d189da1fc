using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Collects per-item errors and successfully processed items so batch commands keep going and
    /// report both at the end.
    /// </summary>
    public class ErrorHandler
    {
        List<ErrorItem> errorList = new List<ErrorItem>();
        List<string> passthruList = new List<string>();

        public ErrorItem[] Errors
        {
            get
            {
                return errorList.ToArray();
            }
        }

        public string[] PassthruItems
        {
            get { return passthruList.ToArray(); }
        }

        public bool HasErrors
        {
            get { return errorList.Count > 0; }
        }

        public bool HasPassthruItems
        {
            get { return passthruList.Count > 0; }
        }

        /// <summary>
        /// Records the error when ir is a failure and returns true only on success, so callers can
        /// branch on it directly.
        /// </summary>
        public bool CheckImaError(IMAResult ir, string message, string errorId, object target)
        {
            if (ir.IsError)
            {
                this.AddError(message, errorId, ir, target);
            }
            return !ir.IsError;
        }

        /// <summary>
        /// The same check for a call that acts on no single target.
        /// </summary>
        public bool CheckImaError(IMAResult ir, string message, string errorId)
        {
            return CheckImaError(ir, message, errorId, null);
        }

        /// <summary>
        /// AddError
        /// If you can't handle the error, but would like to show the error to the
        /// user, you should construct the error message (in order to localize it) and give it to
        /// this method so that it appears in the pipeline.  You should include any extra information
        /// that XenAppTrace would need so that it can match the error message to the IMA error.
        /// You should pass the object that was being acted upon as the target, and the IMA error
        /// code as errorCode.
        /// 
        /// The XenApp Trace format is the human readable form of the error.  You should start
        /// an error resource ID line with a ';' character and the short GUID for the error will
        /// follow.  Each non-blank line until another '.' or ';' in the first column is considered
        /// a message.  The message may begin with a symbol between {} (such as {InvalidObjectType}
        /// That element will be treated as a name value pair in the PSError object.
        /// </summary>
        /// <param name="message">Message containing all the additional information associated with an error.
        /// Should not include the IMA Error message as this should be handled by XenApp Trace.</param>
        /// <param name="errorCode">IMA Error code for this error.</param>
        /// <param name="target">Target object that would be affected by this error.</param>
        public void AddError(string message, string errorId, IMAResult errorCode, object target)
        {
            // A non-error result reported as an error is stored as the generic failure code so
            // Result always shows a failure.
            int categoryId = errorCode.Value;
            if (!errorCode.IsError)
            {
                categoryId = IMAResult.Failure.Value;
            }
            this.errorList.Add(new ErrorItem()
            {
                Message = message,
                ErrorId = errorId,
                Result = categoryId,
                Target = target != null ? target.ToString() : null,
                IsError = errorCode.IsError,
                ErrorCategory = ImaResultToErrorCategory(errorCode)
            });
        }

        /// <summary>
        /// Numbers match PowerShell ErrorCategory values; unmatched results fall back to 8.
        /// </summary>
        private static int ImaResultToErrorCategory(IMAResult result)
        {
            if (result == IMAResult.AccessDenied)
                return 18; // PermissionDenied
            else if (result == IMAResult.DestinationUnreachable)
                return 21; // ResourceUnavailable
            else if (result == IMAResult.Timeout)
                return 15; // OperationTimeout
            else if (result == IMAResult.TooBusy)
                return 19; // ResourceBusy
            else if (result == ImaUtil.ImaResultEntryNotFound)
                return 13; // ObjectNotFound
            else
                return 8;  // InvalidResult
        }

        /// <summary>
        /// Returns a fixed access-denied item whose ErrorId is used as a lookup key for the
        /// message.
        /// </summary>
        public static ErrorItem[] GetAccessDeniedErrorItem()
        {
            ErrorItem errorItem = new ErrorItem();
            errorItem.ErrorId= "IMARemoteAccessClient.Instance"; // pick known string from loc file
            errorItem.IsError = true;
            return new[] { errorItem };
        }

        public void AddPassThruItem(string item)
        {
            this.passthruList.Add(item);
        }

        public void AddPassThruItems(IEnumerable<string> items)
        {
            this.passthruList.AddRange(items);
        }

        public void AddErrorRange(IEnumerable<ErrorItem> errors)
        {
            this.errorList.AddRange(errors);
        }
    }
}
