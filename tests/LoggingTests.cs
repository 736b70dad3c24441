/*
 * Exercises LoggingManager through the writers configured for this test project and checks each
 * destination in its own way. Text and XML files are polled until the queued write lands, SQL rows
 * are fetched with a LIKE on the message, and event log entries are searched across all logs. Each
 * test tags its messages with a fresh Guid, so entries from earlier runs or other tests cannot
 * satisfy an assertion. The static constructor points Mono's event log at a local folder before
 * any test here writes.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Obrerix.Common.Logging;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Through the LoggingManager section of this project's App.config: "txt" (Error and Warning,
    /// a file per level), "xml" (source XmlSource, suffix sfx), "event" (source BackEndTests) and
    /// "sql" (Information and Exception rows in dbo.AppLog over the SQL Server stand-in).
    /// </summary>
    public class LoggingTests
    {
        /// <summary>
        /// Resolved once, against the working directory, when the type is loaded.
        /// </summary>
        private static readonly string EventFolder = Path.GetFullPath("TestEventLog");

        static LoggingTests()
        {
            // With "local:" and a folder, Mono's EventLog stores entries as files there. Setting
            // it in the static constructor puts it in place before any test in this class touches
            // EventLog.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventFolder);
        }

        /// <summary>
        /// Gives zero for a missing file, so a file that the write itself creates counts as grown.
        /// </summary>
        private static long Length(string path)
        {
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        /// <summary>
        /// File writes are queued on the thread pool, and Mono refuses a second open of a file that
        /// is being written: the file is opened only once it has grown, and again while it is busy.
        /// </summary>
        private static string Wait(string path, long before, string expected)
        {
            string text = "";
            // Polls up to 200 times at 50 ms, about ten seconds, and stops early once expected
            // appears. On timeout it returns the last text read, so the failure shows up in the
            // caller's Contains.
            for (int i = 0; i < 200 && !text.Contains(expected); i++)
            {
                Thread.Sleep(50);
                if (Length(path) <= before) continue;
                try { text = File.ReadAllText(path); }
                catch (IOException) { }
            }
            return text;
        }

        private static string LogFile(string name)
        {
            // Writers name files per day as name.yyyyMMdd, and callers append the extension. For
            // example, "txt.Error" becomes TestLogs/txt.Error.<date>.log.
            return Path.Combine(Path.GetFullPath("TestLogs"), name + "." + DateTime.Now.ToString("yyyyMMdd"));
        }

        private static string SqlRow(string message)
        {
            // Returns null when no row matches, which the file-only tests use to show that a level
            // was not also written to SQL.
            using (SqlConnection conn = new SqlConnection(DbFixture.ConnStr))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand("SELECT LogLevel || '/' || LogSource || '/' || LogMessage FROM dbo.AppLog WHERE LogMessage LIKE @M", conn);
                // Wrapping the message in % finds it inside the stored text, which carries a
                // trailing line break.
                cmd.Parameters.AddWithValue("@M", "%" + message + "%");
                return (string)cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void WriteLog_MessageWithArguments_GoesToTheFileOfItsLevel()
        {
            string id = Guid.NewGuid().ToString();
            string path = LogFile("txt.Error") + ".log";
            long before = Length(path);
            // The format arguments are applied before writing, and the Error file gets a banner
            // line containing the level name.
            LoggingManager.WriteLog(LogLevel.Error, "order {0} failed", id);
            string text = Wait(path, before, id);
            Assert.Contains("== Error ======", text);
            Assert.Contains("order " + id + " failed\r\n", text);
            Assert.Null(SqlRow(id));
        }

        [Fact]
        public void WriteLog_SeparatorWithParts_AndTheLevelFilter()
        {
            string id = Guid.NewGuid().ToString();
            string path = LogFile("txt.Warning") + ".log";
            long before = Length(path);
            // Passing a LogSeparator as the second argument joins the remaining parts with it,
            // each part followed by the separator, hence "id|b|".
            LoggingManager.WriteLog(LogLevel.Warning, LogSeparator.CreateInstance("|"), id, "b");
            Assert.Contains(id + "|b|", Wait(path, before, id));
            LoggingManager.WriteLog(LogLevel.Information, "info {0}", id);
            // Information is routed to SQL with an empty source between the slashes, and no
            // txt.Information file is created.
            Assert.Equal("Information//info " + id + "\r\n", SqlRow("info " + id));
            Assert.False(File.Exists(LogFile("txt.Information") + ".log"));
        }

        [Fact]
        public void WriteLog_Exception_WritesTraceAndMessageRow()
        {
            string id = Guid.NewGuid().ToString();
            try { throw new InvalidOperationException(id); }
            catch (Exception ex) { LoggingManager.WriteLog(ex); }
            string row = SqlRow(id);
            Assert.StartsWith("Exception//", row);
            Assert.EndsWith(id + "\r\n", row);
        }

        [Fact]
        public void WriteLog_WithSource_WritesXmlUnderTheSourceFolder()
        {
            // A letter followed by hex digits, so the id is plain element text that is easy to
            // match.
            string id = "N" + Guid.NewGuid().ToString("N");
            // With a source, the file sits in a subfolder named after it, and the xml writer adds
            // its suffix sfx to the name.
            string path = Path.Combine(Path.GetFullPath("TestLogs"), "XmlSource", "xml.sfx." + DateTime.Now.ToString("yyyyMMdd") + ".xml");
            long before = Length(path);
            LoggingManager.WriteLog("XmlSource", LogLevel.Information, "<Order><Id>{0}</Id></Order>", id);
            string text = Wait(path, before, id);
            Assert.Contains("<Id>" + id + "</Id>", text);
            // Each entry is wrapped in an element named after its level.
            Assert.Contains("<Information>", text);
            Assert.Null(SqlRow(id));

            // Entries queued together, one with an XML declaration, and an exception, which is not
            // one XML element, all reach the file.
            for (int i = 0; i < 20; i++)
            {
                LoggingManager.WriteLog("XmlSource", LogLevel.Warning, "<Order><Id>{0}-{1}</Id></Order>", id, i);
            }
            LoggingManager.WriteLog("XmlSource", LogLevel.Warning, "<?xml version=\"1.0\"?><Order><Id>{0}-decl</Id></Order>", id);
            try { throw new InvalidOperationException(id + "-ex"); }
            catch (Exception ex) { LoggingManager.WriteLog("XmlSource", ex); }
            // Every later wait measures growth from the same starting length, so no order of
            // arrival among the queued entries is assumed.
            Assert.Contains("<Id>" + id + "-decl</Id>", Wait(path, before, id + "-decl"));
            Assert.Contains("<Message>", Wait(path, before, id + "-ex"));
            for (int i = 0; i < 20; i++)
            {
                Assert.Contains("<Id>" + id + "-" + i + "</Id>", Wait(path, before, "<Id>" + id + "-" + i + "</Id>"));
            }
        }

        [Fact]
        public void WriteLog_WritesToTheEventLog_WithOrWithoutSource()
        {
            string id = Guid.NewGuid().ToString();
            LoggingManager.WriteLog("BackEndTests", LogLevel.Error, "event {0}", id);
            // Every log is scanned for the id, so the assertion does not depend on which log name
            // the writer uses.
            EventLogEntry entry = EventLog.GetEventLogs().SelectMany(log => log.Entries.Cast<EventLogEntry>())
                .FirstOrDefault(e => e.Message.Contains(id));
            Assert.NotNull(entry);
            Assert.Equal("BackEndTests", entry.Source);
            Assert.Equal(EventLogEntryType.Error, entry.EntryType);

            // Without a source the entry goes under the writer's own.
            LoggingManager.WriteLog(LogLevel.Warning, "plain {0}", id);
            entry = EventLog.GetEventLogs().SelectMany(log => log.Entries.Cast<EventLogEntry>())
                .FirstOrDefault(e => e.Message.Contains("plain " + id));
            Assert.NotNull(entry);
            // The configured writer's own source is also BackEndTests, so both entries report the
            // same Source.
            Assert.Equal("BackEndTests", entry.Source);
        }

        [Fact]
        public void CreateInstance_ClonesTheConfiguredWriters()
        {
            // The non-generic CreateInstance returns a FileLogging set up as the txt writer. The
            // generic form returns the writer of the requested type with its configured source or
            // table.
            FileLogging first = (FileLogging)LoggingManager.CreateInstance();
            Assert.Equal("txt", first.LogFileName);
            Assert.Equal("BackEndTests", LoggingManager.CreateInstance<SystemEventLogging>().LogSource);
            Assert.Equal("dbo.AppLog", LoggingManager.CreateInstance<SQLServerLogging>().LogSQLTable);
        }
    }
}
