/*
 * Defines the base logger type that LoggingManager builds from configuration. It holds the two
 * filters every logger shares: a source name and a comma-separated list of levels. The WriteLog
 * overloads without a source forward to the sourced ones with an empty source. The sourced ones do
 * nothing here, so a subclass overrides only those three. Clone and Clone<T> create a fresh
 * instance by type name and copy public properties across by reflection.
 */
using System;
using System.Reflection;

namespace Obrerix.Common.Logging {
    /// <summary>
    /// 日志基类
    /// </summary>
    public class BaseLogging {
        /// <summary>
        /// 需要记录的日志分类, level1,level2,level3
        /// </summary>
        private string logLevels;
        /// <summary>
        /// 获取或设置需要记录的日志分类
        /// </summary>
        public string LogLevels {
            get {
                return logLevels;
            }
            set {
                // Subclasses split this on commas and compare each part to the level name. For
                // example, "Error,Warning" lets Error and Warning through and drops Information.
                // Null or empty lets every level through.
                logLevels = value;
            }
        }
        /// <summary>
        /// 记录的日志分类
        /// </summary>
        private string logSource;
        /// <summary>
        /// 获取或设置记录的日志分类
        /// </summary>
        public string LogSource {
            get {
                return logSource;
            }
            set {
                // Subclasses compare this to the source passed to WriteLog. LoggingManager also
                // matches on it when a caller names a source.
                logSource = value;
            }
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="level">日志记录级别</param>
        /// <param name="message">消息内容</param>
        /// <param name="param">传入参数</param>
        public virtual void WriteLog(LogLevel level, string message, params object[] param) {
            // Forwards with an empty source, which is also what LoggingManager's unsourced
            // overloads pass, so both paths reach the same override.
            this.WriteLog("", level, message, param);
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="level">日志记录级别</param>
        /// <param name="separator">分隔符</param>
        /// <param name="messages">消息内容</param>
        public virtual void WriteLog(LogLevel level, LogSeparator separator, params object[] messages) {
            this.WriteLog("", level, separator, messages);
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="ex">异常信息</param>
        public virtual void WriteLog(Exception ex) {
            this.WriteLog("", ex);
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="logSource">日志来源</param>
        /// <param name="level">日志记录级别</param>
        /// <param name="message">消息内容</param>
        /// <param name="param">传入参数</param>
        public virtual void WriteLog(string logSource, LogLevel level, string message, params object[] param) { }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="logSource">日志来源</param>
        /// <param name="level">日志记录级别</param>
        /// <param name="separator">分隔符</param>
        /// <param name="messages">消息内容</param>
        public virtual void WriteLog(string logSource, LogLevel level, LogSeparator separator, params object[] messages) { }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="logSource">日志来源</param>
        /// <param name="ex">异常信息</param>
        public virtual void WriteLog(string logSource, Exception ex) { }

        /// <summary>
        /// Creates a new T by its type name through T's assembly, which needs a public
        /// parameterless constructor. Properties are copied only when T is exactly this instance's
        /// runtime type; for any other T, including a base type, the result has no configuration. A
        /// property whose copy throws, such as one without a setter, is skipped and the rest are
        /// still copied.
        /// </summary>
        public virtual T Clone<T>() where T : BaseLogging {
            //不克隆当前对象，改为创建一个与当前对象类型一样的对象
            object cloneLogging = typeof(T).Assembly.CreateInstance(typeof(T).ToString());
            if (typeof(T) == this.GetType()) {
                //克隆当前配置的对象信息
                foreach (PropertyInfo info in this.GetType().GetProperties()) {
                    try {
                        if (info.GetType() == typeof(BaseLogging))
                            cloneLogging.GetType().GetProperty(info.Name).SetValue(cloneLogging, info.GetValue(this, null), null);
                        else
                            cloneLogging.GetType().GetProperty(info.Name).SetValue(cloneLogging, info.GetValue(this, null), null);
                    }
                    catch (Exception) { }
                }
            }
            // If the type name does not resolve in T's assembly, CreateInstance gives null and the
            // cast returns null.
            return (T)cloneLogging;
        }
        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public virtual BaseLogging Clone() {
            // Same copy as Clone<T>, but always for the runtime type, so derived settings such as
            // a file logger's path and file type come along. LoggingManager.CreateInstance hands
            // out these copies.
            object cloneLogging = GetType().Assembly.CreateInstance(GetType().FullName);
            //克隆当前配置的对象信息
            foreach (PropertyInfo info in GetType().GetProperties()) {
                try {
                    if (info.GetType() == typeof(BaseLogging))
                        cloneLogging.GetType().GetProperty(info.Name).SetValue(cloneLogging, info.GetValue(this, null), null);
                    else
                        cloneLogging.GetType().GetProperty(info.Name).SetValue(cloneLogging, info.GetValue(this, null), null);
                }
                catch (Exception) { }
            }
            return (BaseLogging)cloneLogging;
        }
    }
}
