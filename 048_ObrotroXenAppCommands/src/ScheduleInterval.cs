using System;
using System.Globalization;
using Obrotro.XenApp.Data;

namespace Obrotro.XenApp.Commands
{
	/// <summary>
	/// Specifies a time period in a day of week.
	/// </summary>
	public class ScheduleInterval
	{
		/// <summary>
		/// Create a new instance of the ScheduleInterval class with the default property values.
		/// </summary>
		internal ScheduleInterval()
		{
		}

		/// <summary>
		/// Create a new instance of the ScheduleInterval class from a string representation.
		/// </summary>
		/// <param name="str">A string representation of a schedule interval.</param>
		public ScheduleInterval(string str)
		{
			if (string.IsNullOrEmpty(str))
				throw new ArgumentNullException("str");

		    // Expected shape is "Day=Start-End", e.g. "Monday=08:00-17:30" gives Monday, "08:00"
		    // and "17:30".
		    string[] strs = str.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
			if (strs.Length != 2)
                throw new ArgumentException(Data.LocalizedStrings.InvalidStringRepresentation, "str");

		    // Times stay as text and are not checked here, unlike in the other constructor.
		    string[] times = strs[1].Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
		    if (times.Length != 2)
		        throw new ArgumentException(Data.LocalizedStrings.InvalidStringRepresentation, "str");

            // The day must be an English DayOfWeek name or number, whatever the UI culture.
            DayOfWeek = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), strs[0]);
            StartTime = times[0];
            EndTime = times[1];
		}

        /// <summary>
        /// Create a new instance of the ScheduleInterval class from a day of week and a time period string.
        /// </summary>
        /// <param name="dayOfWeek">A day of week.</param>
        /// <param name="interval">A string representation of time period.</param>
        public ScheduleInterval(DayOfWeek dayOfWeek, string interval)
        {
            // A bad time leaves that bound null instead of throwing, and each bound is checked on
            // its own.
            DayOfWeek = dayOfWeek;

            // Empty entries are kept, so "-17:00" yields an empty start that fails validation and
            // leaves StartTime null.
            string[] strs = interval.Split('-');
            if (strs.Length == 2)
            {
                if (IsValidTimeString(strs[0]))
                    StartTime = strs[0];
                if (IsValidTimeString(strs[1]))
                    EndTime = strs[1];
            }
        }

        #region Private Methods

	    /// <summary>
	    /// Accepts "H:MM" with hour 0 to 24 and minutes exactly "00" or "30"; e.g. "24:00" passes,
	    /// "9:15" fails.
	    /// </summary>
	    static bool IsValidTimeString(string time)
	    {
            string[] parts = time.Split(':');
            if (parts.Length != 2)
                return false;

            // Validate the hour
            uint hour;
            // As a uint, a negative hour fails to parse. NumberStyles.Number also lets surrounding
            // spaces through.
            if (!uint.TryParse(parts[0], NumberStyles.Number, CultureInfo.CurrentUICulture, out hour))
                return false;
            if (hour < 0 || hour > 24)
                return false;

            // Validate the minute
            // Note: Currently XenApp Load Manager only support minute to be 00 or 30
            return parts[1] == "00" || parts[1] == "30";
        }

        #endregion

		#region Public Properties

		/// <summary>
		/// A day of week.
		/// </summary>
        public DayOfWeek DayOfWeek { get; internal set; }

		/// <summary>
		/// The start time.
		/// </summary>
		public string StartTime { get; internal set; }

		/// <summary>
		/// The end time.
		/// </summary>
		public string EndTime { get; internal set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Provides a string representation of this object.
		/// </summary>
		/// <returns>A string representation of this object.</returns>
		public override string ToString()
		{
			// A null time prints as empty, e.g. "Monday=-", which the string constructor rejects.
			return string.Format(CultureInfo.CurrentUICulture, "{0}={1}-{2}",
                DayOfWeek, StartTime, EndTime);
		}

        /// <summary>
        /// Provides a string representation of the time period of the interval.
        /// </summary>
        /// <returns>A string representation of the time period of the interval.</returns>
        public string ToIntervalString()
        {
            // Gives the time part alone, in the form the (DayOfWeek, string) constructor accepts.
            return string.Format(CultureInfo.CurrentUICulture, "{0}-{1}",
                StartTime, EndTime);
        }

		#endregion
    }
}
