/*
 * Reads the connection string from appSettings and binds the first argument, or 0 when there is
 * none, as @MinID; a non-numeric argument makes int.Parse throw before any query runs. It then
 * fetches the matching rows as a DataTable, prints each one tab-separated, and finishes with the
 * engine's TotalRecords count.
 */
using System;
using System.Configuration;
using System.Data;
using Obrerix.BaseUtils;

namespace QueryEngineExample
{
    /// <summary>
    /// Lists the rows of dbo.MyTable whose ID is at least the first argument (default 0).
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            QueryEngine engine = new QueryEngine();
            engine.OtherConnString = ConfigurationManager.AppSettings["ConnectionString"];
            engine.AddParameters("@MinID", args.Length > 0 ? int.Parse(args[0]) : 0);
            DataTable table = (DataTable)engine.ExecuteSQL("SELECT ID, Name FROM dbo.MyTable WHERE ID >= @MinID ORDER BY ID",
                BaseEnum.eReturnDataType.DataTable);
            foreach (DataRow row in table.Rows)
            {
                Console.WriteLine("{0}\t{1}", row["ID"], row["Name"]);
            }
            Console.WriteLine("{0} record(s)", engine.TotalRecords);
        }
    }
}
