using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;

namespace Obrotro.CloudServices.WindowsInstaller.Registry
{
    /// <summary>
    /// Finds the installed products of an upgrade code the way Windows Installer registers them: the key
    /// HKLM\SOFTWARE\Classes\Installer\UpgradeCodes\{packed upgrade code} has one value per product, named by the
    /// packed product code.
    /// </summary>
    public sealed class ProductCodeHelper : IProductCodeHelper
    {
        private const string UpgradeCodesKey = @"SOFTWARE\Classes\Installer\UpgradeCodes";

        private readonly IRegistry _registry;

        public ProductCodeHelper(IRegistry registry = null)
        {
            _registry = registry ?? new RegistryWrap();
        }

        public IList<Guid> GetProductCodes(Guid upgradeCode)
        {
            using (var localMachine = _registry.LocalMachine)
            using (var key = localMachine?.OpenSubKey(UpgradeCodesKey + "\\" + Pack(upgradeCode)))
            {
                if (key == null)
                {
                    return new List<Guid>();
                }

                return key.GetValueNames().Where(n => n.Length == 32).Select(Unpack).ToList();
            }
        }

        /// <summary>
        /// The packed form is the GUID's bytes in memory order with the two hex digits of each byte swapped, e.g.
        /// {12345678-ABCD-EF01-2345-6789ABCDEF01} packs to 87654321DCBA10FE32547698BADCFE10.
        /// </summary>
        private static string Pack(Guid guid)
        {
            var packed = new StringBuilder(32);
            foreach (var b in guid.ToByteArray())
            {
                packed.Append("0123456789ABCDEF"[b & 0xF]).Append("0123456789ABCDEF"[b >> 4]);
            }

            return packed.ToString();
        }

        private static Guid Unpack(string packed)
        {
            var bytes = new byte[16];
            for (var i = 0; i < 16; i++)
            {
                bytes[i] = byte.Parse(new string(new[] { packed[2 * i + 1], packed[2 * i] }), NumberStyles.HexNumber);
            }

            return new Guid(bytes);
        }
    }
}
