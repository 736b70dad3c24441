/*
 * Configuration section whose Loggings collection lists the LoggingElement entries that
 * LoggingManager turns into loggers.
 */
using System.Configuration;

namespace Obrerix.Common.Logging {
    public class LoggingManagerSection : ConfigurationSection {
        /// <summary>
        /// Loggings有效集合
        /// </summary>
        [ConfigurationProperty("Loggings")]
        public LoggingsCollection LoggingItems {
            get {
                return (LoggingsCollection)this["Loggings"];
            }
        }
    }
}
