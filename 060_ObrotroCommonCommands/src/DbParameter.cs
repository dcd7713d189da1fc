/*
 * Wraps an OleDbParameter and forwards Value, Direction and Size to it. The implicit conversion to
 * OleDbParameter lets a DbParameter be passed wherever the OleDb type is expected.
 */
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;

namespace Obrotro.Common.Commands
{
    internal class DbParameter
    {
        #region Private Variables

        private LogDatabaseType myDatabaseType;
        private OleDbParameter myParameter;

        #endregion

        #region Properties

        internal LogDatabaseType DatabaseType 
        {
            set { myDatabaseType = value; }
        }

        internal object Value
        {
            get { return myParameter.Value; }
            set { myParameter.Value = value; }
        }

        internal ParameterDirection Direction
        {
            get { return myParameter.Direction; }
            set { myParameter.Direction = value; }
        }

        internal int Size
        {
            get { return myParameter.Size; }
            set { myParameter.Size = value; }
        }

        #endregion

        /// <summary>
        /// The conversion returns the wrapped parameter itself, not a copy, so changes made through
        /// either reference affect the same object.
        /// </summary>
        public static implicit operator OleDbParameter(
            DbParameter parameter)
        {
            return parameter.myParameter;
        }

        #region Initialize

        internal DbParameter(
            string name,
            OleDbType dataType)
        {
            // The "@" prefix depends on the value myDatabaseType holds when the constructor runs.
            // For SQLServer, "Id" becomes "@Id". The name is fixed at this point, and setting
            // DatabaseType later does not rename the parameter.
            if (myDatabaseType == LogDatabaseType.SQLServer)
            {
                name = "@" + name;
            }

            myParameter = new OleDbParameter(name, dataType);
        }

        internal DbParameter(
            string name,
            OleDbType dataType,
            int size)
        {
            if (myDatabaseType == LogDatabaseType.SQLServer)
            {
                name = "@" + name;
            }
            
            myParameter = new OleDbParameter(name, dataType, size);
        }

        #endregion
    }
}
