/*
 * Writes log entries to dated files on disk, either as plain text or as one XML document per file.
 * The sourced WriteLog overloads reduce every call to the separator form. That form filters on
 * source and level, builds the target file name from the path, name, level, suffix and day, and
 * joins the messages. The file itself is written later by a thread-pool item that holds this
 * instance's lock, so WriteLog returns before the data is on disk. The XML path keeps its working
 * documents in fields that all those items share.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Linq;
using System.Threading;
using System.Diagnostics;

namespace Obrerix.Common.Logging {
    /// <summary>
    /// 文件日志类型
    /// </summary>
    public enum FileLoggingType {
        /// <summary>
        /// Text
        /// </summary>
        TXT,
        /// <summary>
        /// XML
        /// </summary>
        XML
    }
    /// <summary>
    /// 文件日志记录
    /// </summary>
    public class FileLogging : BaseLogging, IDisposable {
        /// <summary>
        /// Per instance, so it orders only this logger's queued writes, including their use of the
        /// shared XML fields below.
        /// </summary>
        private object locker;
        public FileLogging() {
            locker = new object();
        }

        #region 写入日志
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="level">日志记录级别</param>
        /// <param name="message">消息内容</param>
        /// <param name="param">传入参数</param>
        public override void WriteLog(string logSource, LogLevel level, string message, params object[] param) {
            try {
                // Uses string.Format, so braces in message must be placeholders or doubled. A bad
                // pattern raises FormatException, which is rethrown as ApplicationException
                // carrying only the message.
                string strMessage = string.Format(message, param);
                WriteLog(logSource, level, LogSeparator.CreateInstance("\r\n"), strMessage);
            } catch (Exception ex) {
                throw new ApplicationException(ex.Message);
            }
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="level">日志级别</param>
        /// <param name="separator">分隔符</param>
        /// <param name="messages">消息内容</param>
        public override void WriteLog(string logSource, LogLevel level, LogSeparator separator, params object[] messages) {
            try {
                // With a configured LogSource, an entry is written only when the caller passes
                // exactly that source. An empty caller source, as LoggingManager's unsourced
                // overloads send, is dropped by such a logger. Without a configured LogSource
                // every source is accepted.
                if (!string.IsNullOrEmpty(LogSource) && LogSource != logSource) return;
                // Names must match exactly with no trimming, so "Error, Warning" accepts Error but
                // not Warning.
                if (!string.IsNullOrEmpty(LogLevels) && LogLevels.Split(new char[] { ',' }).ToList().IndexOf(level.ToString()) < 0) return;

                //（1）取出当前的路径，判断是否存在，不存在则新建，不允许受到logLevel的影响
                string strDirectory = GetLogPath();
                // Created here because the write itself happens later on a pool thread, and
                // FileStream does not create missing folders.
                if (!Directory.Exists(strDirectory))
                    Directory.CreateDirectory(strDirectory);
                //（1）获得日志路径
                string strFileName = GetLogFileName(level);
                //根据文件类型拼写log
                StringBuilder sb = new StringBuilder();

                switch (this.FileType) {
                    case FileLoggingType.TXT:

                        // Each message, including the last, is followed by the separator. With the
                        // "\r\n" that the other overloads pass, every message ends on its own
                        // line.
                        foreach (object message in messages) {
                            sb.Append(message.ToString());
                            sb.Append(separator.CurrentSeparator);
                        }

                        // The returned true is not checked here and says nothing about the later
                        // write.
                        this.WriteTxtFile(strFileName, level, sb.ToString());
                        break;

                    case FileLoggingType.XML:
                        // Messages are joined by newlines. A single XML element passed as one
                        // message therefore reaches WriteXmlFile intact, while several messages
                        // form a string that is no longer one element.
                        foreach (object message in messages) {
                            sb.AppendLine(message.ToString());
                        }
                        this.WriteXmlFile(strFileName, level, sb.ToString());
                        break;
                }
            } catch (Exception ex) {
                throw new ApplicationException(ex.Message);
            }
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="ex">异常信息</param>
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

        #endregion

        /// <summary>
        /// 日志文件存放路径
        /// </summary>
        private string logFilePath;
        /// <summary>
        /// 获取或设置日志文件存放路径
        /// </summary>
        public string LogFilePath {
            get {
                return logFilePath;
            }
            set {
                logFilePath = value;
            }
        }
        /// <summary>
        /// 日志文件名
        /// </summary>
        private string logFileName;
        /// <summary>
        /// 获取或设置日志文件名
        /// </summary>
        public string LogFileName {
            get {
                return logFileName;
            }
            set {
                logFileName = value;
            }
        }
        /// <summary>
        /// 是否按日志分级分文件
        /// </summary>
        private bool logSeparateByLevel;
        /// <summary>
        /// 获取或设置是否按日志分级分文件
        /// </summary>
        public bool LogSeparateByLevel {
            get {
                return logSeparateByLevel;
            }
            set {
                logSeparateByLevel = value;
            }
        }
        /// <summary>
        /// 日志文件名后缀
        /// </summary>
        private string logFileSuffix;
        /// <summary>
        /// 获取或设置日志文件名后缀
        /// </summary>
        public string LogFileSuffix {
            get {
                return logFileSuffix;
            }
            set {
                logFileSuffix = value;
            }
        }
        /// <summary>
        /// 文件日志类型
        /// </summary>
        private FileLoggingType fileType;
        /// <summary>
        /// 日志文件类型
        /// </summary>
        public FileLoggingType FileType {
            get {
                return fileType;
            }
            set {
                fileType = value;
            }
        }



        #region 合成日志文件名
        /// <summary>
        /// Builds path/name.[level.][suffix.]yyyyMMdd.ext. For example, LogFilePath "logs",
        /// LogSource "App", LogFileName "svc", split by level on, suffix "web" and TXT give
        /// logs/App/svc.Error.web.&lt;day&gt;.log where the separator is '/'. The date part starts
        /// a new file each day, and any other FileType falls back to .log.
        /// </summary>
        private string GetLogFileName(LogLevel level) {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetLogPath());
            sb.Append(Path.DirectorySeparatorChar);
            sb.Append(LogFileName);
            sb.Append(".");
            if (LogSeparateByLevel) {
                sb.Append(level.ToString());
                sb.Append(".");
            }
            if (!string.IsNullOrEmpty(LogFileSuffix)) {
                sb.Append(LogFileSuffix);
                sb.Append(".");
            }
            sb.Append(DateTime.Now.ToString("yyyyMMdd"));
            switch (FileType) {
                case FileLoggingType.TXT:
                    sb.Append(".log");
                    break;
                case FileLoggingType.XML:
                    sb.Append(".xml");
                    break;
                default:
                    sb.Append(".log");
                    break;
            }
            return sb.ToString();
        }
        /// <summary>
        /// 读取日志存储路径
        /// </summary>
        /// <returns></returns>
        private string GetLogPath() {
            // Each configured source gets its own subfolder under LogFilePath.
            if (!string.IsNullOrEmpty(LogSource))
                return LogFilePath + Path.DirectorySeparatorChar + this.LogSource;
            else
                return LogFilePath;
        }
        #endregion

        #region 写入文本文件

        private bool WriteTxtFile(string fileName, LogLevel level, string messages) {
            // The write runs on a thread-pool item, so an exception thrown there, such as an IO
            // failure, is not caught by WriteLog's try block.
            ThreadPool.QueueUserWorkItem(obj => {
                lock (locker) {
                    var fileMode = System.IO.FileMode.Append;
                    // Create starts a new file; Append adds to the existing file for the day.
                    if (!File.Exists(fileName))
                        fileMode = System.IO.FileMode.Create;
                    using (Stream fs = new FileStream(fileName, fileMode, FileAccess.Write)) {
                        using (StreamWriter sw = new StreamWriter(fs)) {
                            sw.Flush();
                            // Each entry starts with a header line giving its level and the local
                            // time, followed by the messages as joined in WriteLog.
                            sw.WriteLine("== " + level.ToString() + " ====================== " + DateTime.Now.ToString());
                            sw.Write(messages);
                            sw.Flush();
                            sw.Close();
                        }
                        fs.Close();
                    }
                }
            });
            return true;
        }

        #endregion

        #region 写入XML文件
        XmlDocument xmlDoc = null;
        XmlDocument xmlDNew = null;
        XmlElement xmlElement = null;
        XmlElement xmlENew = null;
        /// <summary>
        /// Queued like the text writer; the message is one XML element, which is appended under the
        /// root's child for this level. Other text is kept as the text of a Message element.
        /// </summary>
        private bool WriteXmlFile(string fileName, LogLevel level, string message) {
            ThreadPool.QueueUserWorkItem(obj => {
                // The whole entry is written under the lock: the exists check, so only one thread
                // creates the skeleton, and the document fields shared by all queued items.
                lock (locker) {
                    string msgHead = "XML";
                    StringBuilder strXmlFile;
                    // A new file gets a skeleton with the XML root and an empty element for this
                    // level, so the Load below always finds a root.
                    if (!File.Exists(fileName)) {
                        strXmlFile = new StringBuilder();
                        strXmlFile.AppendLine(string.Format("<{0}>", msgHead));
                        strXmlFile.AppendLine(string.Format("   <{0}>", level.ToString()));
                        strXmlFile.AppendLine(string.Format("   </{0}>", level.ToString()));
                        strXmlFile.AppendLine(string.Format("</{0}>", msgHead));
                        using (Stream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write)) {
                            using (StreamWriter sw = new StreamWriter(fs)) {
                                sw.Flush();
                                sw.WriteLine(strXmlFile);
                                sw.Flush();
                                sw.Close();
                            }
                            fs.Close();
                        }
                    }

                    // xmlDoc is reused but reloaded from the file on every write, so the file
                    // holds the state, not memory. The null check also rebuilds it after Dispose.
                    if (xmlDoc == null)
                        xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(fileName);
                    // A file first created for another level lacks this level's element, so one is
                    // added under the root; this is how a file not split by level gathers several
                    // levels.
                    if (xmlDoc[msgHead][level.ToString()] == null) {
                        xmlElement = xmlDoc.CreateElement(level.ToString());
                        xmlDoc[msgHead].AppendChild(xmlElement);
                    }
                    xmlDNew = new XmlDocument();
                    xmlDNew.XmlResolver = null;
                    try {
                        xmlDNew.LoadXml(message);
                    } catch (XmlException) {
                        // An exception, plain text or several parts are not one element.
                        xmlDNew.LoadXml("<Message/>");
                        xmlDNew.DocumentElement.InnerText = message;
                    }
                    string msgNodeName = xmlDNew.DocumentElement.Name;
                    xmlENew = xmlDoc.CreateElement(msgNodeName);
                    //判断日志记录内容是否为Xml格式
                    if (xmlDNew.DocumentElement.HasChildNodes && xmlDNew.DocumentElement.ChildNodes[0].HasChildNodes) {
                        foreach (XmlElement item in xmlDNew.DocumentElement.ChildNodes) {
                            xmlElement = xmlDoc.CreateElement(item.Name);
                            xmlElement.InnerText = item.InnerText;
                            xmlENew.AppendChild(xmlElement);
                        }
                    } else
                        xmlENew.InnerText = xmlDNew.DocumentElement.InnerText;

                    xmlDoc[msgHead][level.ToString()].AppendChild(xmlENew);
                    // Save rewrites the whole file on every entry.
                    xmlDoc.Save(fileName);
                }
            });
            return true;
        }
        #endregion

        /// <summary>
        /// Only clears the XML working fields and does not wait for queued writes. A write still
        /// queued recreates xmlDoc through its null check.
        /// </summary>
        public void Dispose() {
            xmlDoc = null;
            xmlDNew = null;
            xmlElement = null;
            xmlENew = null;
        }
    }
}
