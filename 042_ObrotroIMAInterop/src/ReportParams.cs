/*
 * Formats the report header values: a generation time with its signed offset from UTC, and the
 * current user, prefixed by the domain when one is set.
 */
using System;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// Class is used to hold info related to Report Parameters
    /// </summary>
    /// 
    static class ReportParams
    {
        public static string FormatGenerationTime(DateTime time)
        {
            string timeString = time.ToString();

            DateTime gmt = time.ToUniversalTime();

            if (time >= gmt)
                timeString += " +";
            else
                timeString += " -";

            TimeSpan timeDiff = time - gmt;
            // Duration drops the sign, which was already appended, and the first five characters
            // of hh:mm:ss keep hours and minutes, so UTC+05:30 gives " +05:30".
            timeString += timeDiff.Duration().ToString().Substring(0, 5); // HH:mm
            
            return timeString;
        }

        public static string UserString()
        {
            string userName = System.Environment.UserName;
            string userDomain = System.Environment.ExpandEnvironmentVariables("%USERDOMAIN%");

            if (!String.IsNullOrEmpty(userDomain))
                return userDomain + @"\" + userName;
            else
                return userName;
        }
    }
}
