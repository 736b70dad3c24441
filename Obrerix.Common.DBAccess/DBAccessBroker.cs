/*
 * Defines the database access contract and hands each thread its own SQLDBAccess, built on first
 * use. CurrentBroker reads the connection settings from appSettings into a DBConnInfo and passes
 * them through SetConnectionInfo. It then stores the broker in a thread-static field, so later
 * calls on the same thread get that same instance and other threads build their own. Settings are
 * read only when a thread builds its broker, so later appSettings changes do not reach a broker
 * that already exists.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using Obrerix.BaseUtils;
using Obrerix.Common.DBAccess;

namespace Obrerix.Common.DBAccessBroker
{
    /// <summary>
    /// The database access that DBBrokerManager hands out; SQLDBAccess implements it.
    /// </summary>
    public interface IDBAccess
    {
        #region IDBAccess Members

        void SetConnectionInfo(DBConnInfo connInfo);
        IDBAccess Clone();
        int ExecuteNonQuery(CommandType cmdType, string cmdText, SqlParameter[] commandParameters);
        int ExecuteNonQueryWithTrans(CommandType cmdType, string cmdText, SqlParameter[] commandParameters);
        DbDataReader ExecuteReader(CommandType cmdType, string cmdText, SqlParameter[] commandParameters);
        object ExecuteScalar(CommandType cmdType, string cmdText, SqlParameter[] commandParameters);
        DataTable ExecuteDataTable(CommandType cmdType, string cmdText, string dataTableName);
        DataTable ExecuteDataTable(CommandType cmdType, string cmdText, string dataTableName, SqlParameter[] commandParameters);
        BaseEnum.eDataType SqlDBType2TrainsightDBType(SqlDbType sqlDBType);

        #endregion

        #region IDataAccessInterface Members

        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();

        #endregion
    }

    /// <summary>
    /// Where the connection comes from: a connection string, or else the XML config file read by
    /// Common.GetConnString. The defaults are those of DBEngine.
    /// </summary>
    public class DBConnInfo
    {
        public string ConnectionString { get; set; }
        public string ConfigFile { get; set; }
        /// <summary>
        /// Stays "ConnStr" when appSettings has no ConnStringNode key.
        /// </summary>
        public string ConnStringNode { get; set; } = "ConnStr";
        public string SystemName { get; set; }
        /// <summary>
        /// Stays true unless appSettings sets IsConnStrEncrypted.
        /// </summary>
        public bool IsConnStrEncrypted { get; set; } = true;
    }

    /// <summary>
    /// Hands each thread its own SQLDBAccess, configured from the application's appSettings whose
    /// keys are DBConnInfo's property names.
    /// </summary>
    public static class DBBrokerManager
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy, starting as null, so the first get on each
        /// thread builds a broker; a thread reused from a pool keeps whatever broker it stored
        /// earlier.
        /// </summary>
        [ThreadStatic]
        private static IDBAccess currentBroker;

        public static IDBAccess CurrentBroker
        {
            get
            {
                if (currentBroker == null)
                {
                    DBConnInfo connInfo = new DBConnInfo();
                    connInfo.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                    connInfo.ConfigFile = ConfigurationManager.AppSettings["ConfigFile"];
                    connInfo.SystemName = ConfigurationManager.AppSettings["SystemName"];
                    // The other three string settings become null when their keys are absent; only
                    // the node name falls back to its default.
                    connInfo.ConnStringNode = ConfigurationManager.AppSettings["ConnStringNode"] ?? connInfo.ConnStringNode;
                    if (ConfigurationManager.AppSettings["IsConnStrEncrypted"] != null)
                    {
                        // bool.Parse accepts only "True" or "False" in any letter case, so any
                        // other text throws FormatException out of the getter before a broker is
                        // stored, and the next get tries again.
                        connInfo.IsConnStrEncrypted = bool.Parse(ConfigurationManager.AppSettings["IsConnStrEncrypted"]);
                    }
                    IDBAccess broker = new SQLDBAccess();
                    // The broker is configured before it is stored, so if SetConnectionInfo
                    // throws, currentBroker stays null for this thread.
                    broker.SetConnectionInfo(connInfo);
                    currentBroker = broker;
                }
                return currentBroker;
            }
        }
    }
}
