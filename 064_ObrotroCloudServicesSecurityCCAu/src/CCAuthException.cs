/*
 * Exception that carries a CCAuthErrorCode and prefixes its message with that code. It keeps the
 * code through serialization by storing it as an int under the "ErrorCode" key and casting it back
 * on load.
 */
using Obrotro.CloudServices.Security.CCAuth.Interop;
using System;
using System.Runtime.Serialization;

namespace Obrotro.CloudServices.Security.CCAuth
{
	/// <summary>
	/// Represents errors that occur during secure service calls.
	/// </summary>
	[Serializable]
	public class CCAuthException : Exception
	{
		public CCAuthException(String message, CCAuthErrorCode errorCode, Exception innerException)
			: base(GetMessage(message, errorCode), innerException)
		{
			this.ErrorCode = errorCode;
		}

		protected CCAuthException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads the int that GetObjectData stores, so both must use the same key name.
			this.ErrorCode = (CCAuthErrorCode)info.GetInt32("ErrorCode");
		}

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ErrorCode", this.ErrorCode, typeof(int));
        }

        public CCAuthErrorCode ErrorCode { get; }

		private static String GetMessage(String message, CCAuthErrorCode errorCode)
		{
			var errCodeName = nameof(CCAuthException.ErrorCode);
			String prefix = String.IsNullOrEmpty(message) ? String.Empty : " ";
			// With message "failed" and code Error, this gives "[ErrorCode: Error] failed". A null
			// or empty message gives "[ErrorCode: Error]" with no trailing space.
			return String.Format("[{0}: {1}]{2}{3}", errCodeName, errorCode, prefix, message ?? String.Empty);
		}

    }
}
