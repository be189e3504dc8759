/*
 * Carries one SqlCommand and its SqlDataReader as returned by Connection.Invoke or Execute. It
 * exposes thin readers over the current row that map DBNull to null or to a default value. The
 * owner disposes it, which disposes the command and closes the reader.
 */
namespace SolriVan.Shared.Database
{
    using System;
    using System.Data.SqlClient;

    public class Invocation : IDisposable
    {
        private SqlConnection sqlConnection;
        public SqlCommand sqlCommand;
        /// <summary>
        /// Filled in by Connection once ExecuteReader succeeds. It is null before that, and after
        /// Dispose.
        /// </summary>
        public SqlDataReader dataReader;

        public Invocation(SqlConnection connection)
        {
            this.sqlConnection = connection;
        }

        /// <summary>
        /// Fields are set to null after disposal, so calling Dispose twice is harmless.
        /// </summary>
        public void Dispose()
        {
            if (this.sqlCommand != null)
            {
                this.sqlCommand.Dispose();
                this.sqlCommand = null;
            }

            if (this.dataReader != null)
            {
                this.dataReader.Close();
                this.dataReader = null;
            }
        }

        public bool Read()
        {
            return this.dataReader.Read();
        }

        public int FieldCount
        {
            get { return this.dataReader.FieldCount; }
        }

        public string GetName(int i)
        {
            return this.dataReader.GetName(i);
        }

        public object GetValue(int index)
        {
            return this.dataReader.GetValue(index);
        }

        /// <summary>
        /// Unlike GetNullableString, a NULL column comes back as "" here rather than null.
        /// </summary>
        public string GetString(int index)
        {
            return this.dataReader.GetValue(index).ToString();
        }

        public string GetNullableString(int index)
        {
            object value = this.dataReader.GetValue(index);

            if (value.Equals(System.DBNull.Value))
                return null;

            return value.ToString();
        }

        /// <summary>
        /// The cast unboxes, so T must match the column's CLR type exactly. For example, an int
        /// column read as long throws InvalidCastException.
        /// </summary>
        public Nullable<T> GetNullableValue<T>(int index) where T : struct
        {
            object value = this.dataReader.GetValue(index);

            if (value.Equals(DBNull.Value))
                return new Nullable<T>();

            return new Nullable<T>((T) value);
        }

        /// <summary>
        /// Returns defValue for NULL. Otherwise it makes the same exact-type cast as the overload
        /// above.
        /// </summary>
        public T GetNullableValue<T>(int index, T defValue)
        {
            object value = this.dataReader.GetValue(index);

            if (value.Equals(DBNull.Value))
                return defValue;

            return (T) value;
        }

        public DateTime GetDateTime(int index)
        {
            return this.dataReader.GetDateTime(index);
        }

        public bool NextResult()
        {
            return this.dataReader.NextResult();
        }
    }
}
