using System.Configuration;

namespace Obrerix.Common.Logging {
    /// <summary>
    /// LoggingConfigurationElement 集合对象
    /// </summary>
    [ConfigurationCollection(typeof(LoggingElement))]
    public class LoggingsCollection : ConfigurationElementCollection {
        /// <summary>
        /// 创建集合项
        /// </summary>
        /// <returns></returns>
        protected override ConfigurationElement CreateNewElement() {
            // Called by the configuration system for each child element read from the file.
            return new LoggingElement();
        }
        /// <summary>
        /// 获取集合项的Key
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected override object GetElementKey(ConfigurationElement element) {
            // Elements are keyed by name, so duplicate names collide.
            return ((LoggingElement)element).LoggingName;
        }
        /// <summary>
        /// 按照索引返回集合项
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public LoggingElement this[int idx] {
            get {
                // Index is by position in configuration order.
                return (LoggingElement)BaseGet(idx);
            }
        }
    }
}
