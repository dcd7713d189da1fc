/*
 * Pairs a user name with an unsigned lease length in days, parsed from and printed as "user:days".
 * The license model and checkout time are set only inside the assembly.
 */
using System;
using System.Globalization;

namespace Obrotro.XenApp.Commands
{
    public class XAOfflineLicense
    {
        #region Constructor(s)

        internal XAOfflineLicense()
        {
        }


        /// <summary>
        /// For "user1:30", LeaseDays is 30. Convert.ToUInt32 throws OverflowException for negative
        /// values or values above uint.MaxValue, and FormatException for non-numbers. Empty pieces
        /// are dropped first, so "user1::30" parses too.
        /// </summary>
        public XAOfflineLicense(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            var pieces = str.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (pieces.Length != 2)
            {
                throw new ArgumentException(Data.LocalizedStrings.InvalidStringRepresentation, "str");
            }

            UserName = pieces[0];
            LeaseDays = Convert.ToUInt32(pieces[1], CultureInfo.CurrentUICulture);
        }
        #endregion

        #region Public Instance Properties

        public string UserName { get; internal set; }
        /// <summary>
        /// LicenseModel is not nullable, so it holds its enum's zero value until it is assigned.
        /// </summary>
        public LicenseModels LicenseModel { get; internal set; }
        public DateTime? CheckoutTime { get; internal set; }
        public uint LeaseDays { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentUICulture, "{0}:{1}", UserName, LeaseDays);
        }
        
        #endregion
    }
}
