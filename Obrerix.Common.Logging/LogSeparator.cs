namespace Obrerix.Common.Logging {
    /// <summary>
    /// 日志分隔符
    /// </summary>
    public class LogSeparator {
        /// <summary>
        /// 当前分隔符
        /// </summary>
        private string currentSeparator;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="separator">分隔符</param>
        public LogSeparator(string separator) {
            // Any string is accepted, including empty or null; it is stored as is and appended
            // after every message part by the writers.
            CurrentSeparator = separator;
        }
        /// <summary>
        /// 创建分隔符实例
        /// </summary>
        /// <param name="separator">分隔符</param>
        /// <returns></returns>
        public static LogSeparator CreateInstance(string separator) {
            // Each call builds a new instance, so two separators with the same text are never the
            // same object.
            return new LogSeparator(separator);
        }
        /// <summary>
        /// 获取或设置当前分隔符
        /// </summary>
        public string CurrentSeparator {
            get {
                return currentSeparator;
            }
            set {
                currentSeparator = value;
            }
        }
    }
}
