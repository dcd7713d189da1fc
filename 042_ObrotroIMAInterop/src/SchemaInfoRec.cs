/*
 * Mutable record of database schema facts (owner, farm name, database type code and schema
 * version), exposed through lowercase-named properties over private fields.
 */
namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// Summary description for SchemaInfoRec.
    /// </summary>
    class SchemaInfoRec
    {
        private string m_owner;
        private string m_FarmName;
        private int m_DatabaseType;
        private int m_SchemaVersion;

        /// <summary>
        /// Starts both strings as empty rather than null; the two ints keep their default of zero.
        /// </summary>
        public SchemaInfoRec()
        {
            m_owner = "";
            m_FarmName = "";
        }

        public string owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }

        public string farmName
        {
            get { return m_FarmName; }
            set { m_FarmName = value; }
        }

        public int databaseType
        {
            get { return m_DatabaseType; }
            set { m_DatabaseType = value; }
        }

        public int schemaVersion
        {
            get { return m_SchemaVersion; }
            set { m_SchemaVersion = value; }
        }


        /// <summary>
        /// Adds nothing to object.ToString, so it returns the type name.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}
