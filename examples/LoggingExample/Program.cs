using System;
using Obrerix.Common.Logging;

namespace LoggingExample
{
    /// <summary>
    /// Writes one entry of each kind through the writers in App.config's LoggingManager section.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string text = args.Length > 0 ? args[0] : "hello";
            LoggingManager.WriteLog(LogLevel.Information, "Information: {0}", text);
            LoggingManager.WriteLog(LogLevel.Error, LogSeparator.CreateInstance(" | "), "Error", text);
            try
            {
                throw new InvalidOperationException("Exception: " + text);
            }
            catch (Exception ex)
            {
                LoggingManager.WriteLog(ex);
            }
            // File writes are queued on the thread pool; give them a moment before exiting.
            System.Threading.Thread.Sleep(500);
            Console.WriteLine("Logged \"{0}\" to logs/ and dbo.AppLog", text);
        }
    }
}
