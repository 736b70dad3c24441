/*
 * Load-tests the database broker: ten thread-pool work items each run the same SELECT 1000 times
 * and print the first cell of each result.
 */
using System.Data;
using System.Threading;
using Obrerix.Common.DBAccessBroker;

namespace TestOldDB
{
    class Program
    {
        static void Main(string[] args)
        {
            for (int i = 0; i < 10; i++)
            {
                MyMethod();
            }
            // Thread-pool threads are background threads, so waiting here keeps the process alive
            // while they run.
            System.Console.ReadLine();
        }

        public static void MyMethod()
        {
            ThreadPool.QueueUserWorkItem(obj =>
            {
                for (int i = 0; i < 1000; i++)
                {
                    string str = "SELECT * FROM dbo.MyTable";
                    // Up to ten work items call CurrentBroker at the same time.
                    DataTable dt = DBBrokerManager.CurrentBroker.ExecuteDataTable(CommandType.Text, str, "dt");
                    // An empty result has no row 0, so this throws inside the work item.
                    System.Console.WriteLine(dt.Rows[0][0]);
                }
            });
        }
    }
}
