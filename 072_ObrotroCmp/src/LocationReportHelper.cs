using Obrotro.Cmp.Properties;
using System;
using System.Runtime.InteropServices;

namespace Obrotro.Cmp
{
	internal static class LocationReportHelper
	{
		#region Constants

		private const int ERROR_SUCCESS = 0; // from WinError.h

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets the double value from report.
		/// </summary>
		/// <param name="report">The report to get the value from.</param>
		/// <param name="propkey">The prop key of the value.</param>
		/// <returns>Value as double if available; Double.NaN otherwise.</returns>
		public static double GetDoubleProperty(ILocationReportInternal report, PROPERTYKEY propkey)
		{
			double defalutDouble = System.Double.NaN;

			PROPVARIANT propVariant = new PROPVARIANT();
			using (propVariant)
			{
				// A value is returned only when the call succeeds and the variant holds VT_R8. A
				// missing or differently typed value gives NaN, so callers must test with
				// double.IsNaN.
				if (ERROR_SUCCESS == report.GetValue(ref propkey, propVariant) &&
					propVariant.vt == System.Runtime.InteropServices.VarEnum.VT_R8)
				{
					defalutDouble = (double)propVariant.GetValue();
				}
			}

			return defalutDouble;
		}

		/// <summary>
		/// Converts location status to exception
		/// </summary>
		/// <param name="status">Location report status.</param>
		/// <returns>The respective exception.</returns>
		public static Exception StatusToException(LocationReportStatus status)
		{
			Exception error = null;
			// Running means no error and returns null; every other status maps to an exception.
			if (LocationReportStatus.Running != status)
			{
				if (LocationReportStatus.AccessDenied == status)
				{
					// Access denied is reported as a standard UnauthorizedAccessException, not a
					// LocationException.
					error = new UnauthorizedAccessException();
				}
				else if (LocationReportStatus.Initializing == status)
				{
					error = new LocationException(Resources.LocationNotReady);
				}
				else if (LocationReportStatus.NotSupported == status)
				{
					error = new LocationException(Resources.LocationNotSupported);
				}
				else
				{
					// Any status not handled above falls through to the generic error.
					error = new LocationException(Resources.LocationErrorGeneric);
				}
			}
			return error;
		}

		#endregion
	}
}
