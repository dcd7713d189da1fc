using System;
using System.Linq;
using System.Globalization;

namespace Obrotro.IMA.DynamicStore
{
    /// <summary>
    /// Expresses a filter on records in a Dynamic Store table.
    /// </summary>
    public sealed class Filter
    {
        AttributeName field;
        Comparator comp;
        string value;

        /// <summary>
        /// The constructor accepts an attribute name, a comparison operator, and a filter value.
        /// The filter value is only used when the comparator specifies a value comparison.
        /// </summary>
        /// <param name="field">The attribute name to filter on.</param>
        /// <param name="comp">A Comparator value specifying the comparison operation.</param>
        /// <param name="value">The filter value to match when using value comparison operators.</param>
        public Filter(AttributeName field, Comparator comp, string value)
        {
            this.field = field;
            this.comp = comp;
            this.value = value;
        }

        /// <summary>
        /// Constructs a filter that matches all records in a table.
        /// </summary>
        /// <returns>A filter that matches all records.</returns>
        public static Filter MatchAllFilter()
        {
            // Attribute 0 is only a placeholder here; for MatchAll, ToString ignores both the
            // field and the value.
            return new Filter(new AttributeName(0u), Comparator.MatchAll, null);
        }

        /// <summary>
        /// Constructs a filter that matches any records that contain the
        /// specified attribute.
        /// </summary>
        /// <param name="field">The attribute name to test for existence.</param>
        /// <returns>A filter that matches records containing the specified attribute.</returns>
        public static Filter ExistsFilter(AttributeName field)
        {
            return new Filter(field, Comparator.Exists, null);
        }

        /// <summary>
        /// Gets or sets the attribute named by the filter.
        /// </summary>
        public AttributeName Field
        {
            get { return this.field; }
            set { this.field = value; }
        }

        /// <summary>
        /// Gets or sets the comparison operator used for the filter.
        /// </summary>
        public Comparator Comparator
        {
            get { return this.comp; }
            set { this.comp = value; }
        }

        /// <summary>
        /// Gets or sets the value compared against by the operator in this filter.
        /// </summary>
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Provides the string representation of a filter.
        /// </summary>
        /// <returns>A string suitable for use with the DynamicStore2 facility.</returns>
        public override string ToString()
        {
            if (comp == Comparator.MatchAll)
            {
                return ComparatorToString(comp);
            }
            else if (comp == Comparator.Exists)
            {
                return String.Concat(this.field.Value.ToString("X", CultureInfo.InvariantCulture), ComparatorToString(comp));
            }
            else
            {
                // Value comparisons need a value, and the check runs only when the string is
                // built, not when the filter is constructed or Value is set.
                if (String.IsNullOrEmpty(value))
                    throw new InvalidOperationException("Value must be non-null and non-empty for the " + comp + " operator");

                // The value is added as it stands, with no escaping, so operator characters inside
                // it end up in the filter string.
                return String.Concat(this.field.Value.ToString("X", CultureInfo.InvariantCulture), ComparatorToString(comp), value);
            }
        }

        /// <summary>
        /// This set of mappings must match the syntax DynamicStore2 expects; a Comparator value not
        /// listed here throws when the filter is formatted.
        /// </summary>
        private static string ComparatorToString(Comparator comp)
        {
            switch (comp)
            {
                case Comparator.MatchAll:
                    return "*";
                case Comparator.Exists:
                    return "==*";
                case Comparator.EqualsIgnoreCase:
                    return "=#";
                case Comparator.NotEqualIgnoreCase:
                    return "!#";
                case Comparator.NotEqual:
                    return "!=";
                case Comparator.Equal:
                    return "==";
                case Comparator.LessThanOrEqual:
                    return "<=";
                default:
                    throw new ArgumentOutOfRangeException("comp", comp, "Unrecognized operator");
            }
        }
    }
}
