/*
 * Parses, compares and prints version tokens, and breaks the P key of a token into a product and
 * version tree for check-box selection. VersionToken holds a case-insensitive map from key to
 * values. VersionTokenDecoder parses a visible-versions string, groups its P values by product,
 * and gives every version a back reference to the decoder. Toggling a version makes the decoder
 * raise a change of SupportedVersions, which rebuilds a new token on each read from the checked
 * versions plus the decoder token's S values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.GroupPolicy.Utilities
{
    /// <summary>
    /// A set of product versions written as "KEY=value,value;KEY=value", e.g. "P=*;S=AD": P lists products (each
    /// "Product" or "Product:Version"), S the policy stores. "*" stands for any value of its key.
    /// </summary>
    public sealed class VersionToken
    {
        private readonly Dictionary<string, string[]> _parts;

        private VersionToken(Dictionary<string, string[]> parts)
        {
            _parts = parts;
        }

        public static VersionToken Parse(string text)
        {
            // Example: "P=XA:6.5, XD;S=AD" gives P → [XA:6.5, XD] and S → [AD]. Keys compare
            // case-insensitively, a key that repeats keeps its last values, and a null or empty
            // text gives no parts, so every key then reads as "*".
            var parts = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in (text ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = part.IndexOf('=');
                // A part with no "=" (index -1) or with nothing before it (index 0), such as
                // "=AD", is rejected.
                if (index <= 0)
                {
                    throw new FormatException("A version token part must read KEY=values: " + part);
                }
                // A key written with no values ("P=") keeps an empty array, which shares no value
                // with anything and so matches only a token whose values for that key are "*" or
                // missing.
                parts[part.Substring(0, index).Trim()] = part.Substring(index + 1)
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).ToArray();
            }
            return new VersionToken(parts);
        }

        internal static VersionToken Create(IDictionary<string, string[]> parts)
        {
            return new VersionToken(new Dictionary<string, string[]>(parts, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>The values of a key; a missing key reads as "*".</summary>
        public IList<string> this[string key]
        {
            get
            {
                string[] values;
                return _parts.TryGetValue(key, out values) ? values : new[] { "*" };
            }
        }

        /// <summary>
        /// True when every key of either token shares a value with the other (a missing key or "*" matches
        /// anything; a product without version matches every version of that product).
        /// </summary>
        public bool Match(VersionToken other)
        {
            if (other == null)
            {
                return false;
            }
            // Keys come from both tokens, so a key missing on one side is read there as "*".
            // Example: "P=XA:6.5;S=AD" against "P=XA" gives P as XA:6.5 versus XA, which match; S
            // is missing on the other side, so the result is true. Against "P=XD:7", P shares no
            // value and the result is false.
            foreach (var key in _parts.Keys.Union(other._parts.Keys, StringComparer.OrdinalIgnoreCase))
            {
                var mine = this[key];
                var theirs = other[key];
                if (mine.Contains("*") || theirs.Contains("*"))
                {
                    continue;
                }
                if (!mine.Any(m => theirs.Any(t => ValuesMatch(m, t))))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool ValuesMatch(string left, string right)
        {
            var l = left.Split(':');
            var r = right.Split(':');
            if (!string.Equals(l[0], r[0], StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // Only the name and the first version piece count, and they compare
            // case-insensitively: "XA:6.5" matches "xa:6.5" and "XA", but not "XA:7.0".
            return l.Length == 1 || r.Length == 1 || string.Equals(l[1], r[1], StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            // Only the stored parts are written, in dictionary order; keys that are merely read as
            // "*" do not appear.
            return string.Join(";", _parts.Select(p => p.Key + "=" + string.Join(",", p.Value)));
        }
    }

    /// <summary>
    /// Splits the visible versions of a scope ("P=XA:6.5,XA:7.0,XD:7;S=AD") into products and their versions, which
    /// the product selector shows with check boxes; the checked versions make up SupportedVersions.
    /// </summary>
    public sealed class VersionTokenDecoder : INotifyPropertyChanged
    {
        public VersionTokenDecoder(string visibleVersions)
        {
            Token = VersionToken.Parse(visibleVersions);
            var products = new List<ProductToken>();
            // Example: "P=XA:6.5,XA:7.0,XD:7;S=AD" gives product XA with versions 6.5 and 7.0, and
            // product XD with version 7. A product without a version, such as "XA", gets version
            // "*". When P is missing, the single value "*" creates a hidden product "*". A
            // malformed text throws FormatException from Parse.
            foreach (var value in Token["P"])
            {
                var pieces = value.Split(':');
                var product = products.FirstOrDefault(p => string.Equals(p.ShortName, pieces[0], StringComparison.OrdinalIgnoreCase));
                if (product == null)
                {
                    product = new ProductToken(this, pieces[0]);
                    products.Add(product);
                }
                product.Add(pieces.Length > 1 ? pieces[1] : "*");
            }
            Products = products;
        }

        /// <summary>The token the decoder was built from.</summary>
        public VersionToken Token { get; }

        public IList<ProductToken> Products { get; }

        public static VersionToken CreateFromString(string text)
        {
            return VersionToken.Parse(text);
        }

        public int CountOfVisibleVersions()
        {
            // Versions of the hidden "*" product are skipped; the example above counts 3.
            return Products.Where(p => p.IsVisible).SelectMany(p => p.ProductVersions).Count(v => v.IsVisible);
        }

        /// <summary>The visible token narrowed to the checked versions.</summary>
        public VersionToken SupportedVersions
        {
            get
            {
                // A version of "*" is written as the bare product name. Example: with XA:7.0
                // unchecked in the example above, P becomes "XA:6.5,XD:7". When nothing is
                // checked, P is an empty array.
                var selected = Products.SelectMany(p => p.ProductVersions).Where(v => v.IsVisible && v.IsSelected)
                    .Select(v => v.DisplayVersion == "*" ? v.Product.ShortName : v.Product.ShortName + ":" + v.DisplayVersion).ToArray();
                var parts = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) { { "P", selected } };
                foreach (var key in new[] { "S" })
                {
                    // Only S is carried over, so other keys of the visible token are dropped; when
                    // the visible token has no S, Token["S"] returns "*", so the result holds S=*.
                    parts[key] = Token[key].ToArray();
                }
                return VersionToken.Create(parts);
            }
        }

        internal void OnSelectionChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SupportedVersions"));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>One product of the visible versions.</summary>
        public sealed class ProductToken
        {
            private readonly VersionTokenDecoder _decoder;
            private readonly List<ProductVersionToken> _versions = new List<ProductVersionToken>();

            internal ProductToken(VersionTokenDecoder decoder, string shortName)
            {
                _decoder = decoder;
                ShortName = shortName;
                DisplayName = shortName;
                // The "*" product, from a missing P or from "P=*", is hidden, and its versions
                // report themselves as hidden through IsVisible.
                IsVisible = shortName != "*";
            }

            public string ShortName { get; }

            public string DisplayName { get; }

            public bool IsVisible { get; }

            public IList<ProductVersionToken> ProductVersions => _versions;

            internal void Add(string version)
            {
                _versions.Add(new ProductVersionToken(_decoder, this, version));
            }
        }

        /// <summary>One version of a product; all versions start checked.</summary>
        public sealed class ProductVersionToken
        {
            private readonly VersionTokenDecoder _decoder;
            /// <summary>
            /// Starting checked makes SupportedVersions equal all visible versions until the user
            /// unchecks some.
            /// </summary>
            private bool _isSelected = true;

            internal ProductVersionToken(VersionTokenDecoder decoder, ProductToken product, string version)
            {
                _decoder = decoder;
                Product = product;
                DisplayVersion = version;
            }

            public ProductToken Product { get; }

            public string DisplayVersion { get; }

            public bool IsVisible => Product.IsVisible;

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    // Setting the same value again raises nothing, so the decoder hears only real
                    // toggles.
                    if (_isSelected == value)
                    {
                        return;
                    }
                    _isSelected = value;
                    _decoder.OnSelectionChanged();
                }
            }
        }
    }
}
