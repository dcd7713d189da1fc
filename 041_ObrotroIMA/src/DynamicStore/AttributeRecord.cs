namespace Obrotro.IMA.DynamicStore
{
    /// <summary>
    /// Represents an attribute of a record in a DynamicStore table. Attributes are identified
    /// by integral names and contain values that are simple strings in this implementation.
    /// </summary>
    public sealed class AttributeRecord
    {
        /// <summary>
        /// Fixed at construction; the class has no setters and is sealed, so an instance never
        /// changes.
        /// </summary>
        AttributeName name;
        string value;

        /// <summary>
        /// Constructs a new AttributeRecord with the specified name and value.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <param name="value">The attribute value as a string.</param>
        public AttributeRecord(AttributeName name, string value)
        {
            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// Gets the name of this attribute, as an integral name.
        /// </summary>
        public AttributeName Name
        {
            get { return name; }
        }

        /// <summary>
        /// Gets the attribute value as a string.
        /// </summary>
        public string Value
        {
            get { return value; }
        }

        /// <summary>
        /// Returns a string representation of this attribute.
        /// </summary>
        /// <returns>The attribute value.</returns>
        public override string ToString()
        {
            // A null value gives a null string here.
            return this.value;
        }
    }
}
