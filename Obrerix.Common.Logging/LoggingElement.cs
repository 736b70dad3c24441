/*
 * Describes one logger entry inside the LoggingManager configuration section. Each property reads
 * and writes the attribute of the same name through the ConfigurationElement indexer. Those names
 * match the public properties of the logger classes, which is how LoggingManager copies settings
 * onto a new logger by name. LoggingEntity chooses the logger class, and attributes for which that
 * class has no property are not copied.
 */
using System.Configuration;

namespace Obrerix.Common.Logging {
    /// <summary>
    /// 日志配置接口
    /// </summary>
    public class LoggingElement : ConfigurationElement {
        /// <summary>
        /// 日志名称
        /// </summary>
        [ConfigurationProperty("LoggingName", IsKey = true, IsRequired = true)]
        public string LoggingName {
            get {
                // This is the collection key, so it is required and must be unique among the
                // entries.
                return (string)this["LoggingName"];
            }
            set {
                this["LoggingName"] = value;
            }
        }

        /// <summary>
        /// 日志类型
        /// </summary>
        [ConfigurationProperty("LoggingEntity", IsKey = false, IsRequired = true)]
        public LogType LoggingEntity {
            get {
                // Read as a LogType name. LoggingManager appends it to the namespace to get the
                // class, so FileLogging becomes Obrerix.Common.Logging.FileLogging.
                return (LogType)this["LoggingEntity"];
            }
            set {
                this["LoggingEntity"] = value;
            }
        }

        /// <summary>
        /// 日志文件存放路径
        /// </summary>
        [ConfigurationProperty("LogFilePath", DefaultValue = "", IsKey = false, IsRequired = false)]
        public string LogFilePath {
            get {
                return (string)this["LogFilePath"];
            }
            set {
                this["LogFilePath"] = value;
            }
        }

        /// <summary>
        /// 日志文件名
        /// </summary>
        [ConfigurationProperty("LogFileName", DefaultValue = "", IsKey = false, IsRequired = false)]
        public string LogFileName {
            get {
                return (string)this["LogFileName"];
            }
            set {
                this["LogFileName"] = value;
            }
        }

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        [ConfigurationProperty("LogSQLConnection", DefaultValue = "", IsKey = false, IsRequired = false)]
        public string LogSQLConnection {
            get {
                return (string)this["LogSQLConnection"];
            }
            set {
                this["LogSQLConnection"] = value;
            }
        }

        /// <summary>
        /// 数据库表名
        /// </summary>
        [ConfigurationProperty("LogSQLTable", DefaultValue = "", IsKey = false, IsRequired = false)]
        public string LogSQLTable {
            get {
                return (string)this["LogSQLTable"];
            }
            set {
                this["LogSQLTable"] = value;
            }
        }

        /// <summary>
        /// 系统目录名
        /// </summary>
        [ConfigurationProperty("LogSystemEventCategory", DefaultValue = "", IsKey = false, IsRequired = false)]
        public string LogSystemEventCategory {
            get {
                // Copied only to loggers that have a property of the same name, such as
                // SystemEventLogging, where it names the event log its source is registered in.
                return (string)this["LogSystemEventCategory"];
            }
            set {
                this["LogSystemEventCategory"] = value;
            }
        }

        /// <summary>
        /// 是否按日志分级分文件
        /// </summary>
        [ConfigurationProperty("LogSeparateByLevel", DefaultValue = "false", IsKey = false, IsRequired = false)]
        public bool LogSeparateByLevel {
            get {
                // The default is given as the string "false" and converted to bool by the
                // configuration system.
                return (bool)this["LogSeparateByLevel"];
            }
            set {
                this["LogSeparateByLevel"] = value;
            }
        }

        /// <summary>
        /// 日志分级
        /// </summary>
        [ConfigurationProperty("LogLevels", DefaultValue = "", IsKey = false, IsRequired = false)]
        public string LogLevels {
            get {
                // A comma-separated list of LogLevel names that the loggers match exactly; empty
                // means all levels.
                return (string)this["LogLevels"];
            }
            set {
                this["LogLevels"] = value;
            }
        }

        /// <summary>
        /// 日志来源
        /// </summary>
        [ConfigurationProperty("LogSource", DefaultValue = "", IsKey = false, IsRequired = false)]
        public string LogSource {
            get {
                // Also decides which calls LoggingManager routes to this logger when a caller
                // names a source. It becomes the logger's subfolder or event source name.
                return (string)this["LogSource"];
            }
            set {
                this["LogSource"] = value;
            }
        }

        /// <summary>
        /// 日志文件名后缀
        /// </summary>
        [ConfigurationProperty("LogFileSuffix", DefaultValue = "", IsKey = false, IsRequired = false)]
        public string LogFileSuffix {
            get {
                return (string)this["LogFileSuffix"];
            }
            set {
                this["LogFileSuffix"] = value;
            }
        }

        /// <summary>
        /// 文件日志类型
        /// </summary>
        [ConfigurationProperty("FileType", DefaultValue = "TXT", IsKey = false, IsRequired = false)]
        public FileLoggingType FileType {
            get {
                // Defaults to TXT; the value must be a FileLoggingType name.
                return (FileLoggingType)this["FileType"];
            }
            set {
                this["FileType"] = value;
            }
        }
    }
}
