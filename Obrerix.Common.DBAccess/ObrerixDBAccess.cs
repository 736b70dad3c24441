/*
 * Provides SQL Server access behind IDBAccess. Non-query, scalar and table calls go through
 * DBEngine objects configured from a DBConnInfo, while ExecuteReader runs a SqlCommand on its own
 * SqlConnection and hands back a SqlDataReaderWrapper that owns that connection. TSDbDataReader
 * adds column-name getters, many paired with an overload that takes a fallback value, and the
 * wrapper implements them by indexing the inner SqlDataReader by name and then casting or
 * converting the boxed value. SetConnectionInfo must run before the other SQLDBAccess methods. The
 * shared engine and the blnBeginTrans flag carry one caller-controlled transaction across calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data;

using Obrerix.Common.DBAccessBroker;
using Obrerix.BaseUtils;
using Obrerix.DBUtils;

namespace Obrerix.Common.DBAccess
{
    /// <summary>
    /// Extends DbDataReader with lookups by column name. Many getters come in pairs: one takes only
    /// the name, and the other also takes a value to fall back on.
    /// </summary>
    public abstract class TSDbDataReader : DbDataReader
    {
        #region Sql Data Reader Member

        public abstract Boolean GetBoolean(String name);
        /// <summary>
        /// In SqlDataReaderWrapper, the defaultVal overloads here and below return defaultVal when
        /// the column holds DBNull. The one-argument forms have no such fallback.
        /// </summary>
        public abstract Boolean GetBoolean(String name, Boolean defaultVal);

        public abstract Byte GetByte(String name);
        public abstract Byte GetByte(String name, Byte defaultVal);

        /// <summary>
        /// Follows the ordinal form of DbDataReader.GetBytes: it copies up to length bytes,
        /// starting at dataIndex within the field, into buffer from bufferIndex on, and returns how
        /// many were copied.
        /// </summary>
        public abstract Int64 GetBytes(String name, Int64 dataIndex, Byte[] buffer, Int32 bufferIndex, Int32 length);

        public abstract Char GetChar(String name);
        public abstract Char GetChar(String name, Char defaultVal);

        public abstract Int64 GetChars(String name, Int64 dataIndex, Char[] buffer, Int32 bufferIndex, Int32 length);

        public abstract String GetDataTypeName(String name);

        public abstract DateTime GetDateTime(String name);
        public abstract DateTime GetDateTime(String name, DateTime defaultVal);

        public abstract DateTimeOffset GetDateTimeOffset(String name);

        public abstract Decimal GetDecimal(String name);
        public abstract Decimal GetDecimal(String name, Decimal defaultVal);

        public abstract Double GetDouble(String name);
        public abstract Double GetDouble(String name, Double defaultVal);

        public abstract Type GetFieldType(String name);

        public abstract float GetFloat(String name);
        public abstract float GetFloat(String name, float defaultVal);

        public abstract Guid GetGuid(String name);

        public abstract Int16 GetInt16(String name);
        public abstract Int16 GetInt16(String name, Int16 defaultVal);

        public abstract Int32 GetInt32(String name);
        public abstract Int32 GetInt32(String name, Int32 defaultVal);

        public abstract Int64 GetInt64(String name);
        public abstract Int64 GetInt64(String name, Int64 defaultVal);

        public abstract System.Data.SqlTypes.SqlXml GetSqlXml(String name);

        public abstract String GetString(String name);
        public abstract String GetString(String name, String defaultVal);

        public abstract TimeSpan GetTimeSpan(String name);

        public abstract Object GetValue(String name);

        public abstract Boolean IsDBNull(String name);

        #endregion
        
    }

    /// <summary>
    /// Owns both the SqlDataReader and the connection it reads from, so Close and Dispose release
    /// both. The name getters read _sqlDataReader[name], which yields the boxed column value or
    /// DBNull.Value. Direct casts such as (byte) or (bool) unbox, so they need the exact CLR type
    /// of the column: an int column boxed as Int32 fails a (byte) cast with InvalidCastException.
    /// The getters that use Convert.To* accept any convertible value.
    /// </summary>
    public class SqlDataReaderWrapper : TSDbDataReader  , IDisposable
    {
        #region Costructor

        private SqlDataReader _sqlDataReader = null;
        private SqlConnection _sqlConnection = null;
        /// <summary>
        /// Neither object is opened here; ExecuteReader opens the connection and starts the reader
        /// before calling this.
        /// </summary>
        public SqlDataReaderWrapper(SqlDataReader innerDataReader, SqlConnection connection)
        {
            _sqlDataReader = innerDataReader;
            _sqlConnection = connection;
        }
        #endregion

        #region Data Reader Member

        public override int Depth
        {
            get { return _sqlDataReader.Depth; }
        }

        public override int FieldCount
        {
            get { return _sqlDataReader.FieldCount; }
        }

        public override bool HasRows
        {
            get { return _sqlDataReader.HasRows; }
        }

        public override bool IsClosed
        {
            get { return _sqlDataReader.IsClosed; }
        }

        public override int RecordsAffected
        {
            get { return _sqlDataReader.RecordsAffected; }
        }

        public override int VisibleFieldCount
        {
            get { return _sqlDataReader.VisibleFieldCount; }
        }

        public override object this[int i]
        {
            get { return _sqlDataReader[i]; }
        }

        public override object this[string name]
        {
            get { return _sqlDataReader[name]; }
        }

        /// <summary>
        /// ExecuteReader starts the reader without CommandBehavior.CloseConnection, so closing the
        /// reader alone would leave the connection open. This closes the reader first, then its
        /// connection.
        /// </summary>
        public override void Close()
        {
            _sqlDataReader.Close();
            _sqlConnection.Close();
        }

        public override bool GetBoolean(int i)
        {
            return _sqlDataReader.GetBoolean(i);
        }

        public override bool GetBoolean(string name)
        {
            // Plain unboxing, so a DBNull value throws InvalidCastException; nullable columns need
            // the overload with defaultVal.
            return (bool)_sqlDataReader[name];
            
        }

        public override bool GetBoolean(string name, bool defaultVal)
        {
            // Only DBNull triggers the fallback. An unknown column name still makes the
            // SqlDataReader indexer throw IndexOutOfRangeException.
            object dbValue = _sqlDataReader[name];
            if (dbValue is DBNull)
                return defaultVal;
            else
                return (bool)dbValue;
        }

        public override byte GetByte(int i)
        {
            return _sqlDataReader.GetByte(i);
        }

        public override byte GetByte(string name)
        {
            // Unboxing to byte succeeds only when the value was boxed as Byte, i.e. a tinyint
            // column.
            return (byte)_sqlDataReader[name];
        }

        public override byte GetByte(string name, byte defaultVal)
        {
            object dbValue = _sqlDataReader[name];
            if (dbValue is DBNull)
                return defaultVal;
            else
                return (byte) dbValue;
        }

        public override long GetBytes(int i, long dataIndex, byte[] buffer, int bufferIndex, int length)
        {
            return _sqlDataReader.GetBytes(i, dataIndex, buffer, bufferIndex, length);
        }

        public override long GetBytes(string name, long dataIndex, byte[] buffer, int bufferIndex, int length)
        {
            // Resolves the name to an ordinal first, because the inner reader's GetBytes takes
            // only an ordinal. GetOrdinal throws for an unknown name.
            return _sqlDataReader.GetBytes(_sqlDataReader.GetOrdinal(name), dataIndex, buffer, bufferIndex, length);
        }

        public override char GetChar(int i)
        {
            return _sqlDataReader.GetChar(i);
        }

        public override char GetChar(string name)
        {
            return (char)_sqlDataReader[name];
        }

        public override char GetChar(string name, char defaultVal)
        {
            object dbValue = _sqlDataReader[name];
            if (dbValue is DBNull)
                return defaultVal;
            else
                return (char)dbValue;
        }

        public override long GetChars(int i, long dataIndex, char[] buffer, int bufferIndex, int length)
        {
            return _sqlDataReader.GetChars(i, dataIndex, buffer, bufferIndex, length);
        }

        public override long GetChars(string name, long dataIndex, char[] buffer, int bufferIndex, int length)
        {
            int ordinal = _sqlDataReader.GetOrdinal(name);
            return _sqlDataReader.GetChars(ordinal, dataIndex, buffer, bufferIndex, length);
        }

        public override string GetDataTypeName(int i)
        {
            return _sqlDataReader.GetDataTypeName(i);
        }

        public override string GetDataTypeName(string name)
        {
            // Goes through this class's GetOrdinal, which forwards to the inner reader, so the
            // result matches the other by-name lookups.
            return _sqlDataReader.GetDataTypeName(GetOrdinal(name));
        }

        public override DateTime GetDateTime(int i)
        {
            return _sqlDataReader.GetDateTime(i);
        }

        public override DateTime GetDateTime(string name)
        {
            return (DateTime)_sqlDataReader[name];
        }

        public override DateTime GetDateTime(string name, DateTime defaultVal)
        {
            object dbValue = _sqlDataReader[name];
            if (dbValue is DBNull)
                return defaultVal;
            else
                return (DateTime)dbValue;
        }

        /// <summary>
        /// Declared virtual rather than override, since DbDataReader has no member of this name. It
        /// can only be reached through a reference typed as this class or a subclass.
        /// </summary>
        public virtual DateTimeOffset GetDateTimeOffset(int i)
        {
            return _sqlDataReader.GetDateTimeOffset(i);
        }

        public override DateTimeOffset GetDateTimeOffset(string name)
        {
            return _sqlDataReader.GetDateTimeOffset(_sqlDataReader.GetOrdinal(name));
        }

        public override decimal GetDecimal(int i)
        {
            return _sqlDataReader.GetDecimal(i);
        }

        public override decimal GetDecimal(string name)
        {
            // Convert.ToDecimal rather than a cast, so int, float or money columns work as well;
            // an int 5 gives 5m. A DBNull value makes Convert throw InvalidCastException.
            object dbValue = _sqlDataReader[name];
            return Convert.ToDecimal(dbValue);
        }

        public override decimal GetDecimal(string name, decimal defaultVal)
        {
            object dbValue = _sqlDataReader[name];
            if (dbValue is DBNull)
                return defaultVal;
            else
                return Convert.ToDecimal(dbValue);
        }

        public override double GetDouble(int i)
        {
            return _sqlDataReader.GetDouble(i);
        }

        public override double GetDouble(string name)
        {
            object dbValue = _sqlDataReader[name];
            return Convert.ToDouble(dbValue);
        }

        public override double GetDouble(string name, double defaultVal)
        {
            object dbValue = _sqlDataReader[name];
            if (dbValue is DBNull)
                return defaultVal;
            else
                return Convert.ToDouble(dbValue);
        }

        public override System.Collections.IEnumerator GetEnumerator()
        {
            return _sqlDataReader.GetEnumerator() ;
        }

        public override Type GetFieldType(int i)
        {
            return _sqlDataReader.GetFieldType(i);
        }

        public override Type GetFieldType(string name)
        {
            return _sqlDataReader.GetFieldType(_sqlDataReader.GetOrdinal(name));
        }

        public override float GetFloat(int i)
        {
            return _sqlDataReader.GetFloat(i);
        }

        public override float GetFloat(string name)
        {
            // Converts rather than unboxes, so a SQL float column, which arrives as Double, can be
            // read here as Single at float precision.
            object dbValue = _sqlDataReader[name];
            return Convert.ToSingle(dbValue);
        }

        public override float GetFloat(string name, float defaultVal)
        {
            object dbValue = _sqlDataReader[name];
            if (dbValue is DBNull)
                return defaultVal;
            else
                return Convert.ToSingle(dbValue);
        }

        public override Guid GetGuid(int i)
        {
            return _sqlDataReader.GetGuid(i);
        }

        public override Guid GetGuid(string name)
        {
            // Goes through this class's ordinal overload, which forwards to the inner reader.
            return GetGuid (_sqlDataReader.GetOrdinal(name));
        }

        public override short GetInt16(int i)
        {
            return _sqlDataReader.GetInt16(i);
        }

        public override short GetInt16(string name)
        {
            object dbValue = _sqlDataReader[name];
            // Convert.ToInt16 range-checks its input: an int column holding 40000 throws
            // OverflowException.
            return Convert.ToInt16(dbValue);
        }

        public override short GetInt16(string name, short defaultVal)
        {
            object dbValue = _sqlDataReader[name];
            // Blank text also counts as missing. A varchar holding "  " returns defaultVal instead
            // of making Convert.ToInt16 throw FormatException. Text like "abc" still throws.
            if (dbValue is DBNull || dbValue.ToString().Trim() == "")
                return defaultVal;
            else
                return Convert.ToInt16(dbValue);
        }

        public override int GetInt32(int i)
        {
            return _sqlDataReader.GetInt32(i);
        }

        public override int GetInt32(string name)
        {
            object dbValue = _sqlDataReader[name];
            return Convert.ToInt32(dbValue);
        }

        public override int GetInt32(string name, int defaultVal)
        {
            object dbValue = _sqlDataReader[name];
            // Same rule as the Int16 overload: DBNull or "" gives defaultVal, and "12" gives 12.
            if (dbValue is DBNull || dbValue.ToString().Trim() == "")
                return defaultVal;
            else
                return Convert.ToInt32(dbValue);
        }

        public override long GetInt64(int i)
        {
            return _sqlDataReader.GetInt64(i);
        }

        public override long GetInt64(string name)
        {
            object dbValue = _sqlDataReader[name];
            return Convert.ToInt64(dbValue);
        }

        public override long GetInt64(string name, long defaultVal)
        {
            object dbValue = _sqlDataReader[name];
            // Same rule as the Int32 overload, with Int64 range.
            if (dbValue is DBNull || dbValue.ToString().Trim() == "")
                return defaultVal;
            else
                return Convert.ToInt64(dbValue);
        }

        public override string GetName(int i)
        {
            return _sqlDataReader.GetName(i);
        }

        public override int GetOrdinal(string name)
        {
            return _sqlDataReader.GetOrdinal(name);
        }

        /// <summary>
        /// The provider-specific members forward to the inner reader and return SqlTypes values
        /// instead of CLR types.
        /// </summary>
        public override Type GetProviderSpecificFieldType(int i)
        {
            return _sqlDataReader.GetProviderSpecificFieldType(i);
        }

        public override object GetProviderSpecificValue(int i)
        {
            return _sqlDataReader.GetProviderSpecificValue(i);
        }

        public override int GetProviderSpecificValues(object[] values)
        {
            return _sqlDataReader.GetProviderSpecificValues(values);
        }

        public override DataTable GetSchemaTable()
        {
            return _sqlDataReader.GetSchemaTable();
        }

        /// <summary>
        /// The GetSql* members are new virtual members, not overrides, because DbDataReader
        /// declares none of them. The SqlTypes getters of SqlDataReader return a Null value for a
        /// database null instead of throwing.
        /// </summary>
        public virtual System.Data.SqlTypes.SqlBinary GetSqlBinary(int i)
        {
            return _sqlDataReader.GetSqlBinary(i);
        }

        public virtual System.Data.SqlTypes.SqlBoolean GetSqlBoolean(int i)
        {
            return _sqlDataReader.GetSqlBoolean( i);
        }

        public virtual System.Data.SqlTypes.SqlByte GetSqlByte(int i)
        {
            return _sqlDataReader.GetSqlByte(i);
        }

        public virtual System.Data.SqlTypes.SqlBytes GetSqlBytes(int i)
        {
            return _sqlDataReader.GetSqlBytes(i);
        }

        public virtual System.Data.SqlTypes.SqlChars GetSqlChars(int i)
        {
            return _sqlDataReader.GetSqlChars(i);
        }

        public virtual System.Data.SqlTypes.SqlDateTime GetSqlDateTime(int i)
        {
            return _sqlDataReader.GetSqlDateTime(i);
        }

        public virtual System.Data.SqlTypes.SqlDecimal GetSqlDecimal(int i)
        {
            return _sqlDataReader.GetSqlDecimal(i);
        }

        public virtual System.Data.SqlTypes.SqlDouble GetSqlDouble(int i)
        {
            return _sqlDataReader.GetSqlDouble(i);
        }

        public virtual System.Data.SqlTypes.SqlGuid GetSqlGuid(int i)
        {
            return _sqlDataReader.GetSqlGuid(i);
        }

        public virtual System.Data.SqlTypes.SqlInt16 GetSqlInt16(int i)
        {
            return _sqlDataReader.GetSqlInt16(i);
        }

        public virtual System.Data.SqlTypes.SqlInt32 GetSqlInt32(int i)
        {
            return _sqlDataReader.GetSqlInt32(i);
        }

        public virtual System.Data.SqlTypes.SqlInt64 GetSqlInt64(int i)
        {
            return _sqlDataReader.GetSqlInt64(i);
        }

        public virtual System.Data.SqlTypes.SqlMoney GetSqlMoney(int i)
        {
            return _sqlDataReader.GetSqlMoney(i);
        }

        public virtual System.Data.SqlTypes.SqlSingle GetSqlSingle(int i)
        {
            return _sqlDataReader.GetSqlSingle(i);
        }

        public virtual System.Data.SqlTypes.SqlString GetSqlString(int i)
        {
            return _sqlDataReader.GetSqlString(i);
        }

        public virtual object GetSqlValue(int i)
        {
            return _sqlDataReader.GetSqlValue(i);
        }

        public virtual int GetSqlValues(object[] values)
        {
            return _sqlDataReader.GetSqlValues(values);
        }

        public virtual System.Data.SqlTypes.SqlXml GetSqlXml(int i)
        {
            return _sqlDataReader.GetSqlXml(i);
        }

        public override System.Data.SqlTypes.SqlXml GetSqlXml(string name)
        {
            // Resolves the ordinal, because the inner reader's GetSqlXml takes only an index.
            return _sqlDataReader.GetSqlXml(_sqlDataReader.GetOrdinal(name));
        }

        public override string GetString(int i)
        {
            return _sqlDataReader.GetString(i);
        }

        public override string GetString(string name)
        {
            // DBNull.Value.ToString() is the empty string, so a null column reads as "" here and
            // does not throw. Only the defaultVal overload tells null apart from empty text.
            return _sqlDataReader[name].ToString();
        }

        public override string GetString(string name, string defaultVal)
        {
            object dbValue = _sqlDataReader[name];
            // Any non-null value, numeric or date included, is turned into text by its own
            // ToString, which follows the current culture.
            if (dbValue is DBNull)
                return defaultVal;
            else
                return dbValue.ToString();
        }

        public virtual TimeSpan GetTimeSpan(int i)
        {
            return _sqlDataReader.GetTimeSpan(i);
        }

        public override TimeSpan GetTimeSpan(string name)
        {
            return _sqlDataReader.GetTimeSpan(_sqlDataReader.GetOrdinal(name));
        }

        public override object GetValue(int i)
        {
            return _sqlDataReader.GetValue(i);
        }

        public override object GetValue(string name)
        {
            // Returns DBNull.Value for a null column, unlike the typed name getters, which throw
            // or fall back.
            return _sqlDataReader[name];
        }

        public override int GetValues(object[] values)
        {
            return _sqlDataReader.GetValues(values);
        }

        public override bool IsDBNull(int i)
        {
            return _sqlDataReader.IsDBNull(i);
        }

        public override bool IsDBNull(string name)
        {
            // Tests the boxed value from the indexer instead of resolving an ordinal and calling
            // the inner IsDBNull.
            return _sqlDataReader[name] is DBNull;
        }

        public override bool NextResult()
        {
            return _sqlDataReader.NextResult();
        }

        public override bool Read()
        {
            // Moves to the next row. None of the value getters has a current row to read until
            // this has returned true once.
            return _sqlDataReader.Read();
        }

        /// <summary>
        /// Reached when Dispose is called through a DbDataReader-typed reference. It disposes the
        /// inner reader and closes the connection whatever the value of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _sqlDataReader.Dispose();
            _sqlConnection.Close();
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Because IDisposable is listed again on this class, IDisposable.Dispose, and with it a
        /// using block, maps to this method rather than to Dispose(bool). Either path leaves the
        /// reader disposed and the connection closed.
        /// </summary>
        public new void Dispose()
        {
             _sqlDataReader.Dispose();
            _sqlConnection.Close();
        }

        #endregion
    }

    /// <summary>
    /// Implements IDBAccess on DBEngine. ExecuteNonQuery always uses a fresh engine and commits or
    /// rolls back on its own. ExecuteNonQueryWithTrans, ExecuteScalar and ExecuteDataTable use the
    /// shared engine and, while BeginTransaction is in effect, leave ending the transaction to
    /// CommitTransaction or RollbackTransaction.
    /// </summary>
    public class SQLDBAccess : IDBAccess
    {
        /// <summary>
        /// Null until SetConnectionInfo runs, so every method that uses it needs that call first.
        /// </summary>
        private DBEngine dbEngine;
        /// <summary>
        /// Kept so that ExecuteNonQuery, ExecuteReader and Clone can rebuild connection settings.
        /// ExecuteReader reads its members without a null check.
        /// </summary>
        private DBConnInfo dbConnInfo;
        /// <summary>
        /// True between BeginTransaction and CommitTransaction or RollbackTransaction. While it is
        /// set, the other shared-engine methods skip their own BeginTrans and EndTrans, so their
        /// work joins the caller's transaction.
        /// </summary>
        private bool blnBeginTrans = false;

        public SQLDBAccess()
        {
           
        }

        #region IDBAccess Members

        /// <summary>
        /// A new engine is created on every call. Any transaction on the previous engine is dropped
        /// without EndTrans or Rollback, and the flag is reset to match.
        /// </summary>
        public void SetConnectionInfo(DBConnInfo connInfo)
        {
            dbConnInfo = connInfo;
            dbEngine = new DBEngine();
            if (null != connInfo)
            {
                // A direct connection string takes priority. Otherwise the config file, node,
                // system name and encryption flag are handed to the engine. With null connInfo,
                // the engine gets no settings at all.
                if (!string.IsNullOrEmpty(dbConnInfo.ConnectionString))
                {
                    dbEngine.OtherConnString = dbConnInfo.ConnectionString;
                }
                else
                {
                    dbEngine.SetXMLPath = dbConnInfo.ConfigFile;
                    dbEngine.ConnStringNode = dbConnInfo.ConnStringNode;
                    dbEngine.SetSystemName = dbConnInfo.SystemName;
                    dbEngine.IsEncrypted = dbConnInfo.IsConnStrEncrypted;
                }
            }
            blnBeginTrans = false;
        }

        /// <summary>
        /// The clone gets this instance's connection info and an engine of its own, with no
        /// transaction begun.
        /// </summary>
        public IDBAccess Clone()
        {
            SQLDBAccess clone = new SQLDBAccess();
            clone.SetConnectionInfo(dbConnInfo);
            return clone;
        }

        public int ExecuteNonQuery(CommandType cmdType, string cmdText, SqlParameter[] commandParameters)
        {
            int result = 0;
            // A separate engine for each call, independent of dbEngine and blnBeginTrans. Its work
            // commits on its own even while a BeginTransaction transaction is in effect. Its
            // settings follow the same rules as SetConnectionInfo.
            DBEngine SingleDBE = new DBEngine();
            if (null != dbConnInfo)
            {
                if (!string.IsNullOrEmpty(dbConnInfo.ConnectionString))
                {
                    SingleDBE.OtherConnString = dbConnInfo.ConnectionString;
                }
                else
                {
                    SingleDBE.SetXMLPath = dbConnInfo.ConfigFile;
                    SingleDBE.ConnStringNode = dbConnInfo.ConnStringNode;
                    SingleDBE.SetSystemName = dbConnInfo.SystemName;
                    SingleDBE.IsEncrypted = dbConnInfo.IsConnStrEncrypted;
                }
            }
            try
            {
                SingleDBE.BeginTrans();
                // Parameters are added after BeginTrans, the same order the shared-engine methods
                // use.
                AddParameters(SingleDBE, commandParameters);
                bool blnSuccess = true;
                if (cmdType == CommandType.StoredProcedure)
                {
                    blnSuccess = SingleDBE.ExecuteStoredProc(cmdText);
                }
                else
                {
                    blnSuccess = SingleDBE.ExecuteSQL(cmdText);
                }
                
                // A false result from the engine gives -1, and the transaction is rolled back, not
                // ended.
                if (blnSuccess)
                {
                    result = SingleDBE.GetAffectedRecord; 
                }
                else
                {
                    result = -1;    // 执行错误
                }
                // Read after the count, because reading an output value resets it.
                if (cmdType == CommandType.StoredProcedure) GetOutputValues(SingleDBE, commandParameters);
                if (blnSuccess) SingleDBE.EndTrans(); else SingleDBE.Rollback();
            }
            catch (Exception ex)
            {
                // Rolls back this call's own transaction and then rethrows, so the caller gets the
                // exception rather than the -1.
                result = -1;   //执行失败
                SingleDBE.Rollback();
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Runs on the shared engine, inside the transaction that BeginTransaction began, or else in
        /// a transaction of its own that it commits. On an exception it does not roll back; callers
        /// are expected to call RollbackTransaction.
        /// </summary>
        public int ExecuteNonQueryWithTrans(CommandType cmdType, string cmdText, SqlParameter[] commandParameters)
        {
            int result = 0;
            try
            {
                // Opens a transaction only when none has been begun. The matching condition
                // further down ends only the transaction opened here.
                if (!blnBeginTrans) dbEngine.BeginTrans();
                AddParameters(dbEngine, commandParameters);
                bool blnSuccess = true;
                if (cmdType == CommandType.StoredProcedure)
                {
                    blnSuccess = dbEngine.ExecuteStoredProc(cmdText);
                }
                else
                {
                    blnSuccess = dbEngine.ExecuteSQL(cmdText);
                }
                
                if (blnSuccess)
                {
                    result = dbEngine.GetAffectedRecord; 
                }
                else
                {
                    result = -1;    // 执行错误
                }
                if (cmdType == CommandType.StoredProcedure) GetOutputValues(dbEngine, commandParameters);
                // Inside a begun transaction, a false result is neither committed nor rolled back
                // here. The -1 leaves that choice to the caller.
                if (!blnBeginTrans) { if (blnSuccess) dbEngine.EndTrans(); else dbEngine.Rollback(); }
            }
            catch (Exception ex)
            {
                result = -1;   //执行失败
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Opens its own connection for the connection info; closing the returned reader closes it.
        /// </summary>
        public DbDataReader ExecuteReader(CommandType cmdType, string cmdText, SqlParameter[] commandParameters)
        {
            // Uses the direct connection string if there is one. Otherwise it builds the string
            // from the same four config settings that SetConnectionInfo gives the engine.
            SqlConnection conn = new SqlConnection(!string.IsNullOrEmpty(dbConnInfo.ConnectionString) ? dbConnInfo.ConnectionString
                : new Obrerix.BaseUtils.Common().GetConnString(dbConnInfo.ConfigFile, dbConnInfo.SystemName, dbConnInfo.IsConnStrEncrypted, dbConnInfo.ConnStringNode));
            SqlCommand cmd = new SqlCommand(cmdText, conn);
            cmd.CommandType = cmdType;
            // The caller's SqlParameter objects are added to this command themselves, not copied.
            // SqlParameterCollection rejects a parameter that already belongs to another command's
            // collection, so the same array cannot be reused while this command still holds it.
            PrepareCommand(cmd, commandParameters);
            conn.Open();
            // The wrapper takes over the open connection. The caller must Close or Dispose the
            // returned reader to close it.
            return new SqlDataReaderWrapper(cmd.ExecuteReader(), conn);
        }

        /// <summary>
        /// Runs a single-value query on the shared engine, inside the transaction that
        /// BeginTransaction began, or else in a transaction of its own that it opens and ends.
        /// Parameters, when given, are added after the transaction begins.
        /// </summary>
        public object ExecuteScalar(CommandType cmdType, string cmdText, SqlParameter[] commandParameters)
        {
            if (!blnBeginTrans) dbEngine.BeginTrans(); 
            if (commandParameters != null)
            {
                AddParameters(dbEngine, commandParameters);
            }

            if (cmdType == CommandType.StoredProcedure)
            {
                // Asks the engine for a single value; the engine decides its shape. Both branches
                // end a self-opened transaction before returning.
                object objStoredProc = dbEngine.RetrieveByStoredProc(cmdText, BaseEnum.eReturnDataType.SingleString);
                if (!blnBeginTrans) dbEngine.EndTrans(); 
                return objStoredProc;
            }
            object objSQL = dbEngine.RetrieveBySQL(cmdText, BaseEnum.eReturnDataType.SingleString);
            if (!blnBeginTrans) dbEngine.EndTrans();
            return objSQL;
        }

        public DataTable ExecuteDataTable(CommandType cmdType, string cmdText, string dataTableName)
        {
            // Passes null parameters, which the four-argument overload skips without calling
            // AddParameters.
            return this.ExecuteDataTable(cmdType, cmdText, dataTableName, null);
        }

        /// <summary>
        /// Like ExecuteScalar, it runs inside a begun transaction or in one of its own. The engine
        /// result is cast to DataTable, so a non-table result throws InvalidCastException before
        /// EndTrans runs.
        /// </summary>
        public DataTable ExecuteDataTable(CommandType cmdType, string cmdText, string dataTableName, SqlParameter[] commandParameters)
        {
            if (!blnBeginTrans) dbEngine.BeginTrans();
            if (commandParameters != null)
            {
                AddParameters(dbEngine, commandParameters);
            }

            DataTable objResult  =null;
            if (cmdType == CommandType.StoredProcedure)
            {
               objResult = (DataTable) dbEngine.RetrieveByStoredProc(cmdText, BaseEnum.eReturnDataType.DataTable);
            }
            else
            {
               objResult = (DataTable) dbEngine.RetrieveBySQL(cmdText, BaseEnum.eReturnDataType.DataTable);
            }
            // The caller's name is set on the table the engine returned.
            objResult.TableName = dataTableName;
            if (!blnBeginTrans) dbEngine.EndTrans();
            return objResult;
        }

        /// <summary>
        /// Translates ADO.NET parameters into engine calls. Only Direction Output is registered as
        /// an output, with its mapped type and Size. Input, InputOutput and ReturnValue are passed
        /// as plain values. A null Value becomes DBNull.Value, but "" stays "", unlike in
        /// PrepareCommand.
        /// </summary>
        private void AddParameters(DBEngine dbEngine, SqlParameter[] commandParameters)
        {
            if ((commandParameters != null) && (commandParameters.Length > 0))
            {
                for (int index = 0; index < commandParameters.Length; index++)
                {
                    if (commandParameters[index].Direction == ParameterDirection.Output
                        )
                    {
                        // The type mapping throws for unsupported types. An Output parameter of
                        // SqlDbType.UniqueIdentifier stops the loop after the earlier parameters
                        // have already been added to the engine.
                        dbEngine.AddOutputParameters(commandParameters[index].ParameterName, SqlDBType2TrainsightDBType
                                                         (commandParameters[index].SqlDbType),
                                                     commandParameters[index].Size);
                    }
                    else
                    {
                        object objParaValue= DBNull.Value;
                        if (commandParameters[index].Value!=null)
                        {
                            objParaValue = commandParameters[index].Value;
                        }
                        dbEngine.AddParameters(commandParameters[index].ParameterName,objParaValue);
                    }
                   
                }
            }
        }

        /// <summary>
        /// Gives each output parameter the value the stored procedure returned for it.
        /// </summary>
        private void GetOutputValues(DBEngine dbEngine, SqlParameter[] commandParameters)
        {
            // Reads back only Direction Output, matching what AddParameters registered;
            // InputOutput parameters keep their input value.
            if (commandParameters != null)
            {
                foreach (SqlParameter parm in commandParameters)
                {
                    if (parm.Direction == ParameterDirection.Output)
                    {
                        parm.Value = dbEngine.GetOutputParamValue(parm.ParameterName);
                    }
                }
            }
        }

        /// <summary>
        /// Maps 15 SqlDbType values one to one. Any other type, such as NChar, Text, DateTime2 or
        /// UniqueIdentifier, throws, and in this class that is reached only for output parameters.
        /// </summary>
        public BaseEnum.eDataType SqlDBType2TrainsightDBType(SqlDbType sqlDBType)
        {
            switch (sqlDBType)
            {
                case SqlDbType.BigInt:
                    return BaseEnum.eDataType .Bigint;
                case SqlDbType.Binary:
                    return BaseEnum.eDataType.Binary;
                case SqlDbType.Bit:
                    return BaseEnum.eDataType.Bit;
                case SqlDbType.Char:
                    return BaseEnum.eDataType.Char;
                case SqlDbType.DateTime:
                    return BaseEnum.eDataType.DateTime;
                case SqlDbType.Decimal:
                    return BaseEnum.eDataType.Decimal;
                case SqlDbType.Float:
                    return BaseEnum.eDataType.Float;
                case SqlDbType.Int:
                    return BaseEnum.eDataType.Integer;
                case SqlDbType.Money:
                    return BaseEnum.eDataType.Money;
                case SqlDbType.NVarChar:
                    return BaseEnum.eDataType.NVarchar;
                case SqlDbType.SmallInt:
                    return BaseEnum.eDataType.Smallint;
                case SqlDbType.TinyInt:
                    return BaseEnum.eDataType.Tinyint;
                case SqlDbType.VarChar:
                    return BaseEnum.eDataType.Varchar;
                case SqlDbType.Date:
                    return BaseEnum.eDataType.Date;
                case SqlDbType.Time:
                    return BaseEnum.eDataType.Time;
                default:
                    throw  new Exception(string .Format("Don't support type {0}", sqlDBType.ToString() ));
            }
        }

        /// <summary>
        /// Changes the caller's Input and InputOutput parameters in place: a null Value, or one
        /// whose text is blank, becomes DBNull.Value. So "  " is sent as NULL, while Output and
        /// ReturnValue parameters are left as they are.
        /// </summary>
        private void PrepareCommand(SqlCommand cmd, SqlParameter[] cmdParms)
        {
            if (cmdParms != null)
            {
                foreach (SqlParameter parm in cmdParms)
                {
                    if ((parm.Direction == ParameterDirection.InputOutput || parm.Direction == ParameterDirection.Input)
                        && (parm.Value == null || parm.Value.ToString().Trim() == ""))
                    {
                        parm.Value = DBNull.Value;
                    }
                    cmd.Parameters.Add(parm);
                }
            }

        }

        
        #endregion

        #region IDataAccessInterface Members

        public void BeginTransaction()
        {
           // Calls do not nest or count. A second BeginTransaction while the flag is set does
           // nothing, and one commit or rollback ends it all.
           if (!blnBeginTrans)
           {
               dbEngine.BeginTrans();
               // The flag is set only when BeginTrans succeeded; a failure reaches the caller.
               blnBeginTrans = true;
           }
        }

        public void CommitTransaction()
        {
            // Does nothing when no transaction was begun, including after a commit or rollback has
            // already cleared the flag.
            if (blnBeginTrans)
            {
                try
                {
                    // Errors from EndTrans reach the caller. The flag clears either way, so a later
                    // BeginTransaction starts fresh.
                    dbEngine.EndTrans();
                }
                finally
                {
                    blnBeginTrans = false;
                }
            }
        }

        public void RollbackTransaction()
        {
            if (blnBeginTrans)
            {
                // Errors from the engine's Rollback are caught and discarded, so this never throws
                // from the engine call and always clears the flag.
                try
                {
                    dbEngine.Rollback();
                }
                catch 
                {
                }
                blnBeginTrans = false;
            }
        }

        #endregion
    }
}
