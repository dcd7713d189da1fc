using System;
using System.Text;
using System.Globalization;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// Class is used to map the ID defined in the database with it's corresponding value in the resource files.
    /// </summary>
    class ResourceIDHandler
    {
        public String txtObjectType;
        public String txtObjectName;

        /// <summary>
        /// Method is used to return the string value for resource id defined in the database.
        /// </summary>
        /// <param name="propResId">Resource Id</param>
        /// <returns></returns>
        internal String getPropertyName(long propResId)
        {
            return getResourceString(propResId);
        }

        /// <summary>
        /// Method is used to return the string value for resource id defined in the database.
        /// </summary>
        /// <param name="fmtResId">Resource Id</param>
        /// <returns></returns>
        internal String getFormatResString(long fmtResId)
        {
            return getResourceString(fmtResId);
        }

        /// <summary>
        /// Method is used to return the string value for resource id defined in the database.
        /// </summary>
        /// <param name="valResId">Resource Id</param>
        /// <returns></returns>
        internal String getValueResString(long valResId)
        {
            return getResourceString(valResId);
        }

        /// <summary>
        /// Method is used to return the string value for resource id defined in the database.
        /// </summary>
        /// <param name="someID">Resource Id</param>
        /// <returns>String</returns>
        internal String getResourceString(long someID)
        {
            string resultValue = null;
            string res = null;
            int i = 0;
            try
            {

                // The resource key is the id in decimal, e.g. 700039 -> "700039".
                res = someID.ToString(CultureInfo.CurrentCulture);

                //step trough exceptions until one has result:
                for (i = 0; (i < ConfigurationLogging.c_LogResources.Length) && (resultValue == null); i++)
                {
                    resultValue = ConfigurationLogging.c_LogResources[i].GetString(res);
                }

                if (resultValue != null)
                {
                    // Unless the caller sets txtObjectType or txtObjectName first, they are null,
                    // and Replace with null removes the placeholder.
                    if (resultValue.Contains("%T"))
                    {
                        resultValue = resultValue.Replace("%T", txtObjectType);
                    }

                    if (resultValue.Contains("%N"))
                    {
                        resultValue = resultValue.Replace("%N", txtObjectName);
                    }
                }
            }
            catch (Exception e)
            {
                // Here i is the index of the manager that threw, since the loop has not
                // incremented it yet.
                System.Diagnostics.Trace.WriteLine("Exception in LogResources.GetString: IDX=" + i + ", ID:'" + res + "', Source:'" + e.Source + "', Message:'" + e.Message + "'");
                return null;
            }
            return resultValue;
        }
    }
}
