using System;
using System.Text;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;

namespace Obrotro.CloudServices.AgentFoundation.Common.MsiProducts
{
    /// <summary>
    /// Reads what Windows Installer recorded about installed MSI products.
    /// </summary>
    public static class MsiProductsHelper
    {
        /// <summary>
        /// Windows Installer keeps one subkey per upgrade code here, named by the packed upgrade code, whose value
        /// names are the packed product codes of the installed products that carry it.
        /// </summary>
        private const string UpgradeCodesKey = @"SOFTWARE\Classes\Installer\UpgradeCodes";

        /// <summary>
        /// Returns the upgrade code of an installed MSI product, or null when Windows Installer lists none for it.
        /// </summary>
        public static Guid? GetUpgradeCode(Guid productCode)
        {
            var packedProductCode = Transpose(productCode.ToString("N").ToUpperInvariant());

            using (var hklm = new RegistryFactory().Create().LocalMachine)
            using (var upgradeCodes = hklm.OpenSubKey(UpgradeCodesKey))
            {
                if (upgradeCodes == null)
                {
                    return null;
                }

                foreach (var packedUpgradeCode in upgradeCodes.GetSubKeyNames())
                {
                    if (packedUpgradeCode.Length != 32 || !Guid.TryParseExact(Transpose(packedUpgradeCode), "N", out var upgradeCode))
                    {
                        continue;
                    }

                    using (var products = upgradeCodes.OpenSubKey(packedUpgradeCode))
                    {
                        if (products != null && Array.Exists(products.GetValueNames(), name => string.Equals(name, packedProductCode, StringComparison.OrdinalIgnoreCase)))
                        {
                            return upgradeCode;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Converts between the 32 hex digits of a GUID and the packed form that Windows Installer uses as a key name:
        /// the first three groups are reversed and the digits of each following byte are swapped. The conversion is
        /// its own inverse, e.g. 12345678-9ABC-DEF0-1234-56789ABCDEF0 and 87654321CBA90FED21436587A9CBED0F.
        /// </summary>
        private static string Transpose(string digits)
        {
            var packed = new StringBuilder(32);
            packed.Append(Reverse(digits.Substring(0, 8)));
            packed.Append(Reverse(digits.Substring(8, 4)));
            packed.Append(Reverse(digits.Substring(12, 4)));
            for (var i = 16; i < 32; i += 2)
            {
                packed.Append(digits[i + 1]).Append(digits[i]);
            }

            return packed.ToString();
        }

        private static string Reverse(string value)
        {
            var chars = value.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }
    }
}
