/*
 * Keeps a process-wide list of loggers, built once from the "LoggingManager" configuration
 * section, and offers static entry points over it. A static field initializer fills the list, so
 * the section is read on first use of the class and later changes to it are not seen.
 * CreateInstance hands out clones of configured loggers. The static WriteLog overloads send each
 * call to every logger, or only to those whose LogSource matches, and each logger then applies its
 * own level and source filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Reflection;

namespace Obrerix.Common.Logging {
    #region [枚举类]
    public enum LogLevel {
        Exception,
        Error,
        Warning,
        Information
    }

    /// <summary>
    /// 日志记录类型
    /// </summary>
    public enum LogType {
        FileLogging,
        SystemEventLogging,
        SQLServerLogging,
        WebServiceLogging,
        MessageBusLogging,
    }
    #endregion

    /// <summary>
    /// 记录日志
    /// </summary>
    public class LoggingManager {
        #region [私有常量]

        /// <summary>
        /// Taken from the section's own type, so it holds this library's namespace; it is also used
        /// as the assembly name when loading logger classes.
        /// </summary>
        private static string strLoggingNameSpace;
        #endregion
        #region [私有方法-根据配置文件生成配置信息]

        //从App.config文件中读取日志配置信息
        private static IList<BaseLogging> lstLoggings = GenerateLoggingByConfiguration();

        /// <summary>
        /// 根据配置文件生成配置信息
        /// </summary>
        /// <returns></returns>
        private static IList<BaseLogging> GenerateLoggingByConfiguration() {
            //从指定的配置文件生成配置信息
            try {
                //声明日志配置信息集合
                IList<BaseLogging> lstLogs = new List<BaseLogging>();
                //获取日志配置信息集合
                LoggingManagerSection config = (LoggingManagerSection)ConfigurationManager.GetSection("LoggingManager");
                //检查所读取的配置信息
                if (config == null)
                    return lstLogs;
                strLoggingNameSpace = config.GetType().Namespace;

                foreach (LoggingElement conElement in config.LoggingItems) {
                    // Assembly.Load takes the namespace as the assembly name, so logger classes
                    // must live in an assembly named like the namespace. The class name is the
                    // namespace plus "." plus the LoggingEntity name. A name that does not resolve
                    // gives null, and building then fails in the property loop.
                    BaseLogging log = (BaseLogging)Assembly.Load(strLoggingNameSpace).CreateInstance(strLoggingNameSpace + "." + conElement.LoggingEntity);
                    foreach (PropertyInfo info in log.GetType().GetProperties()) {
                        // Every public property of the logger needs a same-named property on
                        // LoggingElement, or GetProperty returns null and building stops. Because
                        // this runs in the static initializer, such an error surfaces as
                        // TypeInitializationException on first use of LoggingManager.
                        info.SetValue(log, conElement.GetType().GetProperty(info.Name).GetValue(conElement, null), null);
                    }
                    lstLogs.Add(log);
                }

                return lstLogs;
            } catch (Exception ex) {
                throw ex;
            }
        }
        #endregion

        #region 创建Logging实例

        #region 传入类型来创建记录器
        /// <summary>
        /// 根据配置创建记录器
        /// </summary>
        /// <returns></returns>
        public static BaseLogging CreateInstance() {
            try {
                // An empty list means the section was missing or had no entries.
                if (lstLoggings.Count == 0)
                    throw new Exception("There is not any configuration for logging!");

                // The first configured entry wins, and the caller gets a copy, so changing it does
                // not affect the loggers WriteLog uses.
                return lstLoggings[0].Clone();
            } catch (Exception ex) {
                throw ex;
            }
        }
        /// <summary>
        /// 创建记录器（克隆当前配置下的与指定类型匹配的记录器）
        /// </summary>
        /// <returns></returns>
        public static T CreateInstance<T>() where T : BaseLogging {
            try {
                // Matched by full type name, so only loggers of exactly type T are found, not
                // subclasses.
                var lstResult = lstLoggings.Where(log => log.GetType().ToString() == typeof(T).ToString()).ToList();
                // Without a configured logger of type T, a new unconfigured T is returned instead
                // of an error.
                if (lstResult.Count > 0) {
                    return lstResult[0].Clone<T>();
                } else {
                    //没有配置属性信息
                    T log = (T)typeof(T).Assembly.CreateInstance(typeof(T).FullName);
                    return log;
                }
            } catch (Exception ex) {
                throw ex;
            }
        }
        #endregion

        #endregion

        #region 写入日志记录

        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="level">日志记录级别</param>
        /// <param name="message">消息内容</param>
        /// <param name="param">传入参数</param>
        public static void WriteLog(LogLevel level, string message, params object[] param) {
            // Each unsourced overload passes an empty source to its sourced counterpart.
            WriteLog("", level, message, param);
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="level">日志记录级别</param>
        /// <param name="separator">分隔符</param>
        /// <param name="messages">消息内容</param>
        public static void WriteLog(LogLevel level, LogSeparator separator, params object[] messages) {
            WriteLog("", level, separator, messages);
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="ex">异常信息</param>
        public static void WriteLog(Exception ex) {
            WriteLog("", ex);
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="logSource">日志来源</param>
        /// <param name="level">日志记录级别</param>
        /// <param name="separator">分隔符</param>
        /// <param name="messages">消息内容</param>
        public static void WriteLog(string logSource, LogLevel level, LogSeparator separator, params object[] messages) {
            if (lstLoggings.Count == 0)
                throw new ApplicationException("There is not any configuration to write log!");
            foreach (BaseLogging logConfig in lstLoggings) {
                // An empty source calls every logger, and each then applies its own filter. For
                // example, a FileLogging with LogSource "App" still drops an unsourced entry,
                // while SystemEventLogging writes it.
                if (string.IsNullOrEmpty(logSource))
                    logConfig.WriteLog(logSource, level, separator, messages);
                else {
                    // A named source reaches only loggers configured with exactly that source.
                    if (logConfig.LogSource == logSource)
                        logConfig.WriteLog(logSource, level, separator, messages);
                }
            }
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="logSource">日志来源</param>
        /// <param name="level">日志记录级别</param>
        /// <param name="message">消息内容</param>
        /// <param name="param">传入参数</param>
        public static void WriteLog(string logSource, LogLevel level, string message, params object[] param) {
            if (lstLoggings.Count == 0)
                throw new ApplicationException("There is not any configuration to write log!");
            // Loggers run in configuration order, and an exception from one ends the loop before
            // the rest are called.
            foreach (BaseLogging logConfig in lstLoggings) {
                if (string.IsNullOrEmpty(logSource))
                    logConfig.WriteLog(logSource, level, message, param);
                else {
                    if (logConfig.LogSource == logSource)
                        logConfig.WriteLog(logSource, level, message, param);
                }
            }
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="logSource">日志来源</param>
        /// <param name="ex">异常信息</param>
        public static void WriteLog(string logSource, Exception ex) {
            if (lstLoggings.Count == 0)
                throw new ApplicationException("There is not any configuration to write log!");
            foreach (BaseLogging logConfig in lstLoggings) {
                if (string.IsNullOrEmpty(logSource))
                    logConfig.WriteLog(logSource, ex);
                else {
                    if (logConfig.LogSource == logSource)
                        logConfig.WriteLog(logSource, ex);
                }
            }
        }

        #endregion
        
    }
}
