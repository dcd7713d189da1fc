using Obrotro.CloudServices.Security.CCAuth.Interop;

namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Helper methods for throwing exceptons.
    /// </summary>
    internal static class ExceptionHelper
    {
        /// <summary>
        /// Throws CCAuthExcpetion if code is not success.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public static void EnsureIsSuccessCode(CCAuthErrorCode code, string message = null, System.Exception inner = null)
        {
            // Success is the only code that passes; any other value throws, carrying the optional
            // message and inner exception unchanged.
            if (code != CCAuthErrorCode.Success)
            {
                throw new CCAuthException(message, code, inner);
            }
        }
    }
}
