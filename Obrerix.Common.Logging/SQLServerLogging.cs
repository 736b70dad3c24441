/*
 * Writes log entries as rows of a SQL Server table. The format overload builds its text with
 * string.Format, and the exception overload keeps part of the stack trace; both pass the result to
 * the separator overload. That overload applies the LogSource and LogLevels filters, joins the
 * messages and inserts one row over a new connection opened for each call. Each overload turns any
 * failure into an ApplicationException that keeps only the message.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

namespace Obrerix.Common.Logging {
    /// <summary>
    /// 记录日志到数据库表（LogSource, LogLevel, LogMessage, LogTime）
    /// </summary>
    public class SQLServerLogging : BaseLogging {
        #region 写入日志
        /// <summary>
        /// 写入日志
        /// </summary>
        public override void WriteLog(string logSource, LogLevel level, string message, params object[] param) {
            try {
                // Braces in message are read as format items, so a message such as "{0}" with no
                // arguments throws and is reported as an ApplicationException.
                string strMessage = string.Format(message, param);
                // The formatted text goes on as a single message, so the stored text ends with
                // "\r\n".
                WriteLog(logSource, level, LogSeparator.CreateInstance("\r\n"), strMessage);
            } catch (Exception ex) {
                throw new ApplicationException(ex.Message);
            }
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        public override void WriteLog(string logSource, LogLevel level, LogSeparator separator, params object[] messages) {
            try {
                // Same source and level filters as the file writer; mismatches return silently.
                if (!string.IsNullOrEmpty(LogSource) && LogSource != logSource) return;
                // LogLevels is compared entry by entry with level.ToString() and without trimming,
                // so in the list "A, B" the second entry is " B" and level B is filtered out.
                if (!string.IsNullOrEmpty(LogLevels) && LogLevels.Split(new char[] { ',' }).ToList().IndexOf(level.ToString()) < 0) return;

                StringBuilder sb = new StringBuilder();
                foreach (object message in messages) {
                    // The separator follows every message, the last included: messages "a" and "b"
                    // with "\r\n" give "a\r\nb\r\n". A null message throws and is rethrown as
                    // ApplicationException.
                    sb.Append(message.ToString());
                    sb.Append(separator.CurrentSeparator);
                }
                using (SqlConnection conn = new SqlConnection(LogSQLConnection)) {
                    // The table name is joined into the SQL text because parameters cannot name a
                    // table; the row values go in as parameters, and LogTime is local time.
                    SqlCommand cmd = new SqlCommand("INSERT INTO " + LogSQLTable + " (LogSource, LogLevel, LogMessage, LogTime) VALUES (@LogSource, @LogLevel, @LogMessage, @LogTime)", conn);
                    cmd.Parameters.AddWithValue("@LogSource", logSource);
                    cmd.Parameters.AddWithValue("@LogLevel", level.ToString());
                    cmd.Parameters.AddWithValue("@LogMessage", sb.ToString());
                    cmd.Parameters.AddWithValue("@LogTime", DateTime.Now);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            } catch (Exception ex) {
                throw new ApplicationException(ex.Message);
            }
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        public override void WriteLog(string logSource, Exception ex) {
            try {
                string trace = ex.StackTrace;
                if (trace != null) {
                    int length = ex.StackTrace.IndexOf(" in ") - ex.StackTrace.IndexOf(" at ");
                    if (length > 0)
                        trace = ex.StackTrace.Substring(ex.StackTrace.IndexOf(" at "), length);
                } else
                    trace = "";
                // The trace is written before the message, each followed by "\r\n".
                this.WriteLog(logSource, LogLevel.Exception, LogSeparator.CreateInstance("\r\n"), trace, ex.Message);
            } catch (Exception exLog) {
                throw new ApplicationException(exLog.Message);
            }
        }
        #endregion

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
            // Neither property is checked when set; an unset table or connection only fails when a
            // row is written.
            set {
                logSQLTable = value;
            }
        }
    }
}
