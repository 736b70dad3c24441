/*
 * Writes log entries to the Windows event log. The exception and formatted-message overloads both
 * funnel into the separator form. That form filters on source and level, recreates the EventLog
 * object through InitEventLogObject on every call, joins the messages, and writes one entry whose
 * type comes from the level mapping. LogSource is the event source name, and
 * LogSystemEventCategory, when set, is the log the source gets registered in.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace Obrerix.Common.Logging {
    /// <summary>
    /// 记录日志到系统日志（系统事件查看器）
    /// </summary>
    public class SystemEventLogging : BaseLogging {
        #region Fields

        private EventLog eventLog;

        #endregion

        #region Ctor.
        /// <summary>
        /// 默认构造
        /// </summary>
        public SystemEventLogging() {
        }
        #endregion

        /// <summary>
        /// 记录异常日志
        /// </summary>
        /// <param name="logSource"></param>
        /// <param name="ex"></param>
        public override void WriteLog(string logSource, Exception ex) {
            try {
                string trace = ex.StackTrace;
                if (trace != null) {
                    int length = ex.StackTrace.IndexOf(" in ") - ex.StackTrace.IndexOf(" at ");
                    if (length > 0)
                        trace = ex.StackTrace.Substring(ex.StackTrace.IndexOf(" at "), length);
                } else
                    trace = "";
                this.WriteLog(logSource, LogLevel.Exception, LogSeparator.CreateInstance("\r\n"), trace, ex.Message);
            } catch (Exception exLog) {
                throw new ApplicationException(exLog.Message);
            }
        }
        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="logSource"></param>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="param"></param>
        public override void WriteLog(string logSource, LogLevel level, string message, params object[] param) {
            try {
                string strMessage = string.Format(message, param);
                // The empty separator leaves the formatted text unchanged in the entry.
                this.WriteLog(logSource, level, LogSeparator.CreateInstance(""), strMessage);
            } catch (Exception ex) {
                throw ex;
            }
        }
        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="logSource"></param>
        /// <param name="level"></param>
        /// <param name="separator"></param>
        /// <param name="messages"></param>
        public override void WriteLog(string logSource, LogLevel level, LogSeparator separator, params object[] messages) {
            try {
                // Filter on this writer's own source first, then on its configured level list;
                // either mismatch drops the entry silently. An entry without a source is written
                // under the configured one.
                if (!string.IsNullOrEmpty(LogSource) && !string.IsNullOrEmpty(logSource) && LogSource != logSource) return;
                if (!string.IsNullOrEmpty(LogLevels) && LogLevels.Split(new char[] { ',' }).ToList().IndexOf(level.ToString()) < 0) return;
                this.InitEventLogObject();
                // The source name always comes from configuration, not from the caller's
                // logSource.
                eventLog.Source = LogSource;
                StringBuilder sb = new StringBuilder();
                foreach (object message in messages) {
                    sb.Append(message.ToString());
                    sb.Append(separator.CurrentSeparator);
                }
                // All messages, each followed by the separator, become a single event entry.
                eventLog.WriteEntry(sb.ToString(), GetEventLogEntryType(level));
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 目录名
        /// </summary>
        private string logSystemEventCategory;
        /// <summary>
        /// 获取或设置目录名
        /// </summary>
        public string LogSystemEventCategory {
            get {
                return logSystemEventCategory;
            }
            set {
                logSystemEventCategory = value;
            }
        }

        #region 日志类型转换为SystemEvent

        /// <summary>
        /// Exception and Error both map to Error entries. The default case only covers values
        /// outside the four defined levels.
        /// </summary>
        private EventLogEntryType GetEventLogEntryType(LogLevel level) {
            switch (level) {
                case LogLevel.Exception:
                case LogLevel.Error:
                    return EventLogEntryType.Error;
                case LogLevel.Information:
                    return EventLogEntryType.Information;
                case LogLevel.Warning:
                    return EventLogEntryType.Warning;
                default:
                    return EventLogEntryType.Information;
            }
        }

        #endregion

        #region 初始化系统事件日志对象

        private void InitEventLogObject() {
            // The previous write's EventLog is released before it is replaced.
            if (eventLog != null)
                eventLog.Dispose();
            if (string.IsNullOrEmpty(LogSystemEventCategory)) {
                eventLog = new EventLog();
            } else {
                eventLog = new EventLog(LogSystemEventCategory);
                // CreateEventSource ties LogSource to the category log and needs rights to
                // register event sources.
                if (!EventLog.SourceExists(LogSource)) {
                    EventLog.CreateEventSource(LogSource, LogSystemEventCategory);
                } else {
                    // For an already registered source, the category-bound object is replaced by
                    // one bound to no log, and the Source set in WriteLog then picks the log.
                    eventLog.Dispose();
                    eventLog = new EventLog();
                }
            }
        }

        #endregion
    }
}
