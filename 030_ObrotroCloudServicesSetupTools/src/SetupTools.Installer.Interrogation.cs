using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Provides a number of methods for displaying information about the current state of Windows Installer.
    /// </summary>
    public static class Installer
    {
        /// <summary>
        /// Returns a list of products represented by the given upgrade code (may be empty).
        /// </summary>
        /// <param name="upgradeCode">The upgrade code used to select products.</param>
        public static IList<string> GetRelatedProducts(string upgradeCode)
        {
            // The product codes come back in the braced "B" form because the upgrade code is
            // normalised first; an empty list means no related product is registered.
            return EnumerateRelatedProducts(FixGuid(upgradeCode)).ToList();
        }



        /// <summary>
        /// Gets the value of the given property of the given product. If the throwIfNotFound
        /// parameter is set to false, this method returns an empty string when the native API
        /// reports the property as unknown.
        /// </summary>
        /// <param name="productCode">The product code representing the product of interest.</param>
        /// <param name="propertyName">The property to retrieve from the product.</param>
        /// <param name="throwIfNotFound">If false, this method returns an empty string when the property is unknown.</param>
        /// <exception cref="Win32Exception">
        /// Thrown when an error occurs during an internal P/Invoke call or on behalf of an underlying native API.
        /// </exception>
        public static string GetProductInformation(string productCode, string propertyName, bool throwIfNotFound = true)
        {
            // Normalising to the braced "B" form lets callers pass GUIDs with or without braces or
            // dashes; a string that is not a GUID throws FormatException here, before any native
            // call.
            productCode = FixGuid(productCode);

            // Obtain the length of the string to be returned from the native API.

            int length = 0;

            // Invoke the native MSI API method to obtain information about the requested product.

            int result = NativeMethods.MsiGetProductInfo(productCode, propertyName, null, ref length);

            // With a null buffer the first call reports the required length, and it may answer
            // either success or ERROR_MORE_DATA; both fall through to the second call.
            if (result != NativeMethods.ERROR_SUCCESS)
            {
                // The property is not recognized. If the caller does not want to throw an exception
                // in this case we return an empty string to denote it.

                if (result == NativeMethods.ERROR_UNKNOWN_PROPERTY && !throwIfNotFound)
                {
                    return String.Empty;
                }

                // ERROR_UNKNOWN_PROPERTY also reaches this point when throwIfNotFound is true, and
                // it is thrown like any other error.
                if (result != NativeMethods.ERROR_MORE_DATA)
                {
                    // Any other error is fatal.

                    throw new Win32Exception(result);
                }
            }

            // Check for a special case: no data.

            if (length == 0)
            {
                // A zero length means the property exists but has no value, so no second call is
                // made.
                return String.Empty;
            }

            // Account for the null terminating character.

            length++;

            // Invoke the native MSI API method to retrieve the property value.

            StringBuilder buffer = new StringBuilder(length);
            // On input, length counts the terminator; a value of 5 characters needs 6 here.
            result = NativeMethods.MsiGetProductInfo(productCode, propertyName, buffer, ref length);

            // The value can still fail here, for example if the product is removed between the two
            // calls.
            if (result != NativeMethods.ERROR_SUCCESS)
            {
                // Check for a special case: the property is not recognized.

                if (result == NativeMethods.ERROR_UNKNOWN_PROPERTY && !throwIfNotFound)
                {
                    return String.Empty;
                }

                // Throw a .NET-compatible exception to wrap the Win32 value.

                throw new Win32Exception(result);
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Throws FormatException for strings that do not parse as a GUID, and
        /// ArgumentNullException for null.
        /// </summary>
        private static string FixGuid(string guid)
        {
            return new Guid(guid).ToString("B");
        }



        #region Private Methods



        /// <summary>
        /// The sequence is lazy: nothing is enumerated and no error is thrown until the caller
        /// iterates, and the buffer is reused on every call.
        /// </summary>
        private static IEnumerable<string> EnumerateRelatedProducts(string upgradeCode)
        {
            int productIndex = 0;
            // Sized for a braced GUID plus the terminator, which is the only form the API returns
            // here.
            StringBuilder productCodeBuffer = new StringBuilder(NativeMethods.GuidBufferLength);

            while (true)
            {
                // Invoke the native MsiEnumRelatedProducts entry point.
                int result = NativeMethods.MsiEnumRelatedProducts(upgradeCode, 0, productIndex++, productCodeBuffer);

                switch (result)
                {
                    case NativeMethods.ERROR_SUCCESS:

                        // Return the 'curent' related product to the caller.
                        yield return productCodeBuffer.ToString();
                        // The string is copied out before the buffer is overwritten by the next
                        // call.
                        break;

                    case NativeMethods.ERROR_NO_MORE_ITEMS:

                        // We are done.
                        yield break;

                    default:

                        // An error occurred; throw an exception.
                        throw new Win32Exception(result);
                }
            }
        }



        #endregion
    }
}
