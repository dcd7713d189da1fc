/*
 * Wraps an OleDbDataReader and smooths over differences between log database types. Integers from
 * Oracle are read as decimals and narrowed to int. Date columns are read as text, parsed with the
 * invariant culture, treated as UTC and converted to local time. The other members pass straight
 * through to the wrapped reader.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Text;
using System.Globalization;

namespace Obrotro.Common.Commands
{
    internal class DbDataReader : IDisposable
    {
        #region Private Variables

        private LogDatabaseType myDatabaseType;
        private OleDbDataReader myReader;
        private bool m_Disposed;

        #endregion

        #region Initialize

        internal DbDataReader(
            LogDatabaseType databaseType,
            OleDbDataReader reader)
        {
            myDatabaseType = databaseType;
            myReader = reader;
        }

        #endregion

        #region Internal Functions

        internal bool Read()
        {
            return myReader.Read();
        }

        internal int GetInteger(
            int ordinal)
        {
            int result;
            if (myDatabaseType == LogDatabaseType.Oracle)
            {
                // Oracle numeric columns come back as decimal. The cast truncates toward zero, so
                // 3.7 becomes 3, and throws OverflowException outside the int range.
                result = (int)myReader.GetDecimal(ordinal);
            }
            else
            {
                result = myReader.GetInt32(ordinal);
            }

            return result;
        }

        internal string GetString(
            int ordinal)
        {
            return myReader.GetString(ordinal);
        }

        internal long GetChars(
            long ordinal,
            long dataIndex,
            char[] buffer,
            int bufferIndex,
            int length)
        {
            // The ordinal is narrowed to int because the OleDb reader takes an int column index.
            return myReader.GetChars((int)ordinal, dataIndex, buffer, bufferIndex, length);
        }

        internal DateTime GetDateTime(
            int ordinal)
        {
            DateTime result;
            // The column must hold a string. Whatever time the text holds is labelled UTC and then
            // shifted by the machine's time zone.
            string dateString = myReader.GetString(ordinal);
            result = DateTime.SpecifyKind(
                DateTime.Parse(
                    dateString,
                    CultureInfo.InvariantCulture),
                DateTimeKind.Utc).ToLocalTime();
            return result;
        }

        internal bool NextResult()
        {
            return myReader.NextResult();
        }

        internal void Close()
        {
            myReader.Close();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// m_Disposed makes repeated Dispose calls harmless, so the wrapped reader is disposed at
        /// most once.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    myReader.Dispose();
                }
            }
            m_Disposed = true;
        }
        #endregion
    }
}
