namespace Obrerix.Common.Logging {
    /// <summary>
    /// Plain holder for a connection string and table name; nothing shown reads either value, and
    /// it does not derive from BaseLogging, so a LogType of SQLServerLogging cannot be cast to
    /// BaseLogging by LoggingManager.
    /// </summary>
    public class SQLLogging {
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        private string logSQLConnection;
        /// <summary>
        /// 获取或设置数据库连接字符串
        /// </summary>
        public string LogSQLConnection {
            get {
                return logSQLConnection;
            }
            set {
                logSQLConnection = value;
            }
        }
        /// <summary>
        /// 数据库表名
        /// </summary>
        private string logSQLTable;
        /// <summary>
        /// 获取或设置数据库表名
        /// </summary>
        public string LogSQLTable {
            get {
                return logSQLTable;
            }
            set {
                logSQLTable = value;
            }
        }
    }
}
