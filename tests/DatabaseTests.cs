using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using Obrerix.BaseUtils;
using Obrerix.Common.DBAccess;
using Obrerix.Common.DBAccessBroker;
using Obrerix.DBUtils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    /// <summary>
    /// Rows of their own in dbo.MyTable (IDs from a random base), and two functions, all through the
    /// SQL Server stand-in that stubs/start.sh starts.
    /// </summary>
    public class DbFixture
    {
        /// <summary>
        /// Direct-connection tests use this string. The failure tests swap in Password=wrong on the
        /// same login to make the server reject the connection.
        /// </summary>
        public const string ConnStr = "Data Source=127.0.0.1,1433;Initial Catalog=My;User ID=obrerix;Password=obrerix;";
        /// <summary>
        /// Next's upper bound is exclusive, so Base lies in [1000000, 1000000000). Tests go up to
        /// Base+7, which stays well inside int. Each test class gets its own fixture and so its own
        /// Base.
        /// </summary>
        public readonly int Base = new Random().Next(1000000, 2000000000 / 2);

        /// <summary>
        /// The functions are created before the rows are inserted. The row at Base has Name
        /// 'first', and the row at Base+1 has a NULL Name, which the tests use to reach the DBNull
        /// and default-string paths.
        /// </summary>
        public DbFixture()
        {
            // Returns the rows whose ID falls in the ten-wide window [intMinID, intMinID+10), in
            // ID order. It is called with intMinID = Base, so the window covers both seed rows.
            Run("CREATE OR REPLACE FUNCTION dbo.fn_TestRows(intMinID int) RETURNS SETOF dbo.MyTable LANGUAGE sql AS "
                + "'SELECT * FROM dbo.MyTable WHERE ID >= intMinID AND ID < intMinID + 10 ORDER BY ID'");
            // Counts the same ten-ID window and hands the count back through the OUT parameter
            // intCount. The callers get it either as a one-row result or as an output parameter.
            Run("CREATE OR REPLACE FUNCTION dbo.fn_TestCount(intMinID int, OUT intCount int) LANGUAGE sql AS "
                + "'SELECT count(*)::int FROM dbo.MyTable WHERE ID >= intMinID AND ID < intMinID + 10'");
            Run("INSERT INTO dbo.MyTable (ID, Name) VALUES (" + Base + ", 'first'), (" + (Base + 1) + ", NULL)");
        }

        /// <summary>
        /// Opens a fresh connection for each statement, runs it with no result expected, and lets
        /// the using block close the connection. Only the fixture constructor calls it.
        /// </summary>
        public static void Run(string sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnStr))
            {
                conn.Open();
                new SqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The Guid gives each call its own temp file, shaped as Config/system/ConnStr. The
        /// connection string goes into the XML as raw text, so it must not contain '&lt;' or
        /// '&amp;'.
        /// </summary>
        public static string XmlConfig(string system, string connStr)
        {
            string path = Path.Combine(Path.GetTempPath(), "backend-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(path, "<Config><" + system + "><ConnStr>" + connStr + "</ConnStr></" + system + "></Config>");
            return path;
        }
    }

    public class DBEngineTests : IClassFixture<DbFixture>
    {
        private readonly DbFixture db;
        public DBEngineTests(DbFixture db) { this.db = db; }

        /// <summary>
        /// The engine returned already has a transaction open on ConnStr. Callers must finish with
        /// EndTrans to keep the work or Rollback to drop it. BrokerTests reuses it, which is why it
        /// is internal static.
        /// </summary>
        internal static DBEngine Engine()
        {
            DBEngine engine = new DBEngine();
            engine.OtherConnString = DbFixture.ConnStr;
            engine.BeginTrans();
            return engine;
        }

        /// <summary>
        /// Uses a separate engine and transaction, so it sees only work that another engine has
        /// already ended. SingleString comes back as a string, which is why int.Parse follows
        /// EndTrans.
        /// </summary>
        private static int Count(int id)
        {
            DBEngine engine = Engine();
            engine.AddParameters("@ID", id);
            string count = (string)engine.RetrieveBySQL("SELECT count(*) FROM dbo.MyTable WHERE ID = @ID", BaseEnum.eReturnDataType.SingleString);
            engine.EndTrans();
            return int.Parse(count);
        }

        [Fact]
        public void ExecuteSQL_CountsAffectedRecords_EndTransKeepsAndRollbackDrops()
        {
            // First half: insert Base+2, check that one record was affected, and end the
            // transaction. The separate Count engine then finds the row.
            DBEngine engine = Engine();
            engine.AddParameters("@ID", db.Base + 2);
            engine.AddParameters("@Name", "kept");
            Assert.True(engine.ExecuteSQL("INSERT INTO dbo.MyTable (ID, Name) VALUES (@ID, @Name)"));
            Assert.Equal(1, engine.GetAffectedRecord);
            engine.EndTrans();
            Assert.Equal(1, Count(db.Base + 2));

            // Second half: insert Base+3 and roll back. Afterwards the row must be absent and the
            // engine's connection closed.
            engine = Engine();
            engine.AddParameters("@ID", db.Base + 3);
            engine.ExecuteSQL("INSERT INTO dbo.MyTable (ID) VALUES (@ID)");
            // The private connection field is read before Rollback so the test still holds that
            // SqlConnection object and can check its state afterwards.
            SqlConnection conn = (SqlConnection)typeof(DBEngine).GetField("mobjCn",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(engine);
            engine.Rollback();
            Assert.Equal(0, Count(db.Base + 3));
            Assert.Equal(ConnectionState.Closed, conn.State);
        }

        [Fact]
        public void ExecuteStoredProc_GivesOutputParameter_AndNamesItsErrors()
        {
            DBEngine engine = Engine();
            // With no output parameter added yet, the call fails with message code 3000000005, and
            // the whole message text is checked.
            Assert.Equal("[3000000005] Obrerix.DBUtils.DBEngine.GetOutputParamValue: There is no output parameter in the output parameter collection.",
                Assert.Throws<Exception>(() => engine.GetOutputParamValue("@intSeqNum")).Message);
            // The table name includes Base, so the sequence starts from nothing. An increment of 5
            // therefore comes back as 5.
            engine.AddParameters("@strTableName", "proc" + db.Base);
            engine.AddParameters("@intIncrement", 5);
            engine.AddOutputParameters("@intSeqNum", BaseEnum.eDataType.Integer, 0);
            Assert.True(engine.ExecuteStoredProc("sp_Gen_GetMaxSeqNo"));
            Assert.Equal(5, engine.GetOutputParamValue("@intSeqNum"));
            // Once the output collection exists, asking for a name that is not in it gives a
            // different code, 3000000006.
            Assert.StartsWith("[3000000006]", Assert.Throws<Exception>(() => engine.GetOutputParamValue("@other")).Message);
            engine.EndTrans();
        }

        [Fact]
        public void RetrieveBySQL_GivesFourReturnTypes_AndRefusesManyRowsAsSingleValue()
        {
            // The two seed rows, ordered by ID: index 0 is Base ('first'), and index 1 is Base+1
            // (NULL Name).
            string sql = "SELECT ID, Name FROM dbo.MyTable WHERE ID IN (" + db.Base + "," + (db.Base + 1) + ") ORDER BY ID";
            DBEngine engine = Engine();
            // In the DataSet form the result sits in a table named "SearchResult".
            Assert.Equal(2, ((DataSet)engine.RetrieveBySQL(sql, BaseEnum.eReturnDataType.DataSet)).Tables["SearchResult"].Rows.Count);
            Assert.Equal("first", ((DataTable)engine.RetrieveBySQL(sql, BaseEnum.eReturnDataType.DataTable)).Rows[0]["Name"]);
            // The dictionary keys here are row positions, not IDs. Key 1 is the second row, ID
            // Base+1, whose NULL Name comes back as DBNull.Value.
            Dictionary<int, DataRow> rows = (Dictionary<int, DataRow>)engine.RetrieveBySQL(sql, BaseEnum.eReturnDataType.Dictionary);
            Assert.Equal(DBNull.Value, rows[1]["Name"]);
            Assert.Equal("first", engine.RetrieveBySQL("SELECT Name FROM dbo.MyTable WHERE ID = " + db.Base, BaseEnum.eReturnDataType.SingleString));
            // Asking for two rows as SingleString fails with code 3000000007.
            Assert.StartsWith("[3000000007]", Assert.Throws<Exception>(() => engine.RetrieveBySQL(sql, BaseEnum.eReturnDataType.SingleString)).Message);
        }

        [Fact]
        public void RetrieveByStoredProc_GivesFourReturnTypes_AndRefusesManyRowsAsSingleValue()
        {
            DBEngine engine = Engine();
            // The tests add @intMinID again before every call that follows.
            engine.AddParameters("@intMinID", db.Base);
            Assert.Equal(2, ((DataSet)engine.RetrieveByStoredProc("dbo.fn_TestRows", BaseEnum.eReturnDataType.DataSet)).Tables[0].Rows.Count);
            engine.AddParameters("@intMinID", db.Base);
            Assert.Equal(db.Base, ((DataTable)engine.RetrieveByStoredProc("dbo.fn_TestRows", BaseEnum.eReturnDataType.DataTable)).Rows[0]["ID"]);
            engine.AddParameters("@intMinID", db.Base);
            Assert.Equal(2, ((Dictionary<int, DataRow>)engine.RetrieveByStoredProc("dbo.fn_TestRows", BaseEnum.eReturnDataType.Dictionary)).Count);
            engine.AddParameters("@intMinID", db.Base);
            // The one-row, one-column count from fn_TestCount comes back as the string "2".
            Assert.Equal("2", engine.RetrieveByStoredProc("dbo.fn_TestCount", BaseEnum.eReturnDataType.SingleString));
            engine.AddParameters("@intMinID", db.Base);
            // Many rows as SingleString from the stored-procedure path give code 3000000008, not
            // the 3000000007 that RetrieveBySQL gives.
            Assert.StartsWith("[3000000008]", Assert.Throws<Exception>(() => engine.RetrieveByStoredProc("dbo.fn_TestRows", BaseEnum.eReturnDataType.SingleString)).Message);
        }

        [Fact]
        public void GetMaxSeqNo_AddsTheIncrementEachCall()
        {
            DBEngine engine = Engine();
            // Each call returns the running total after adding its increment. A fresh name with 3
            // gives 3, and adding 4 then gives 7, all within one open transaction.
            Assert.Equal(3, engine.GetMaxSeqNo("seq" + db.Base, 3));
            Assert.Equal(7, engine.GetMaxSeqNo("seq" + db.Base, 4));
            engine.EndTrans();
        }
    }

    public class QueryEngineTests : IClassFixture<DbFixture>
    {
        private readonly DbFixture db;
        public QueryEngineTests(DbFixture db) { this.db = db; }

        [Fact]
        public void ExecuteSQL_WithParameters_CountsTotalRecords()
        {
            // QueryEngine needs no BeginTrans; it runs each call on its own against
            // OtherConnString.
            QueryEngine engine = new QueryEngine();
            engine.OtherConnString = DbFixture.ConnStr;
            engine.AddParameters("@MinID", db.Base);
            // The window [Base, Base+2) holds exactly the two seed rows. TotalRecords therefore
            // becomes 2, and row 1 is Base+1.
            DataTable table = (DataTable)engine.ExecuteSQL("SELECT ID, Name FROM dbo.MyTable WHERE ID >= @MinID AND ID < @MinID + 2 ORDER BY ID", BaseEnum.eReturnDataType.DataTable);
            Assert.Equal(2, engine.TotalRecords);
            Assert.Equal(db.Base + 1, table.Rows[1]["ID"]);
        }

        [Fact]
        public void ExecuteStoredProc_GivesRowsAndOutputParameter()
        {
            QueryEngine engine = new QueryEngine();
            engine.OtherConnString = DbFixture.ConnStr;
            engine.AddParameters("@intMinID", db.Base);
            engine.AddOutputParameters("@intCount", BaseEnum.eDataType.Integer, 0);
            // fn_TestCount yields one result row and also fills @intCount with 2 in the same call.
            DataTable table = (DataTable)engine.ExecuteStoredProc("dbo.fn_TestCount", BaseEnum.eReturnDataType.DataTable);
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal(2, engine.GetOutputParamValue("@intCount"));
            // QueryEngine reports an unknown output name with code 2000000008.
            Assert.StartsWith("[2000000008]", Assert.Throws<Exception>(() => engine.GetOutputParamValue("@other")).Message);

            // A procedure that only sets its output parameter returns no result set.
            engine.AddParameters("@strTableName", "query" + db.Base);
            // The name "query"+Base is fresh, so an increment of 3 puts 3 into @intSeqNum.
            engine.AddParameters("@intIncrement", 3);
            engine.AddOutputParameters("@intSeqNum", BaseEnum.eDataType.Integer, 0);
            Assert.Equal(0, ((DataTable)engine.ExecuteStoredProc("sp_Gen_GetMaxSeqNo", BaseEnum.eReturnDataType.DataTable)).Rows.Count);
            Assert.Equal(3, engine.GetOutputParamValue("@intSeqNum"));
        }

        [Fact]
        public void ErrorMessages_CarryTheirOwnNumbers()
        {
            QueryEngine engine = new QueryEngine();
            // With neither an XML path nor a connection string set, ExecuteSQL fails with
            // 2000000001 and ExecuteStoredProc with 2000000004.
            Assert.StartsWith("[2000000001]", Assert.Throws<Exception>(() => engine.ExecuteSQL("SELECT 1", BaseEnum.eReturnDataType.DataTable)).Message);
            Assert.StartsWith("[2000000004]", Assert.Throws<Exception>(() => engine.ExecuteStoredProc("x", BaseEnum.eReturnDataType.DataTable)).Message);
            // With only an XML path and no system name, the codes become 2000000002 and
            // 2000000005. GetOutputParamValue before any call gives 2000000007.
            engine.SetXMLPath = "config.xml";
            Assert.StartsWith("[2000000002]", Assert.Throws<Exception>(() => engine.ExecuteSQL("SELECT 1", BaseEnum.eReturnDataType.DataTable)).Message);
            Assert.StartsWith("[2000000005]", Assert.Throws<Exception>(() => engine.ExecuteStoredProc("x", BaseEnum.eReturnDataType.DataTable)).Message);
            Assert.StartsWith("[2000000007]", Assert.Throws<Exception>(() => engine.GetOutputParamValue("@x")).Message);

            // With a working connection, a two-column SingleString gives 2000000003, and a
            // multi-row procedure as SingleString gives 2000000006.
            engine.OtherConnString = DbFixture.ConnStr;
            Assert.StartsWith("[2000000003]", Assert.Throws<Exception>(() => engine.ExecuteSQL("SELECT 1, 2", BaseEnum.eReturnDataType.SingleString)).Message);
            engine.AddParameters("@intMinID", db.Base);
            Assert.StartsWith("[2000000006]", Assert.Throws<Exception>(() => engine.ExecuteStoredProc("dbo.fn_TestRows", BaseEnum.eReturnDataType.SingleString)).Message);
        }

        [Fact]
        public void ConnectionFromXmlFile_WithEncryptedUserAndPassword()
        {
            // "obrerix" encrypted with RijndaelCrypto's key and IV.
            string path = DbFixture.XmlConfig("TestSys", "Data Source=127.0.0.1,1433;Initial Catalog=My;User ID=YTBxzeapQQUNyqFxxCnEkg==;Password=YTBxzeapQQUNyqFxxCnEkg==");
            // The engine reads ConnStr under the TestSys element of the file. Because IsEncrypted
            // is set, the engine decrypts the user and password before connecting.
            QueryEngine engine = new QueryEngine();
            engine.SetXMLPath = path;
            engine.SetSystemName = "TestSys";
            engine.IsEncrypted = true;
            Assert.Equal("first", engine.ExecuteSQL("SELECT Name FROM dbo.MyTable WHERE ID = " + db.Base, BaseEnum.eReturnDataType.SingleString));

            // InvokeConnOpen returns an open connection built from the same settings, and
            // InvokeConnClose closes that same object.
            SqlConnection conn = engine.InvokeConnOpen();
            Assert.Equal(ConnectionState.Open, conn.State);
            engine.InvokeConnClose();
            Assert.Equal(ConnectionState.Closed, conn.State);
        }

        [Fact]
        public void InvokeConnOpen_NeedsXmlPathAndSystemName()
        {
            QueryEngine engine = new QueryEngine();
            // InvokeConnOpen uses codes in the 3000000000 range: 3000000001 with nothing set, and
            // 3000000002 with a path but no system name.
            Assert.StartsWith("[3000000001]", Assert.Throws<Exception>(() => engine.InvokeConnOpen()).Message);
            engine.SetXMLPath = "config.xml";
            Assert.StartsWith("[3000000002]", Assert.Throws<Exception>(() => engine.InvokeConnOpen()).Message);
        }

        [Fact]
        public void WrongPassword_RaisesSqlException()
        {
            QueryEngine engine = new QueryEngine();
            // A login failure is not wrapped in one of the coded exceptions; the SqlException
            // reaches the caller with the server's message.
            engine.OtherConnString = "Data Source=127.0.0.1,1433;Initial Catalog=My;User ID=obrerix;Password=wrong;";
            SqlException ex = Assert.Throws<SqlException>(() => engine.ExecuteSQL("SELECT 1", BaseEnum.eReturnDataType.DataTable));
            Assert.Contains("Login failed for user 'obrerix'", ex.Message);
        }
    }

    public class BrokerTests : IClassFixture<DbFixture>
    {
        private readonly DbFixture db;
        public BrokerTests(DbFixture db) { this.db = db; }

        [Fact]
        public void CurrentBroker_FromAppConfig_QueriesAndWrites()
        {
            // The broker takes its connection from application configuration rather than ConnStr.
            // Its ExecuteDataTable names the result table after the third argument.
            IDBAccess broker = DBBrokerManager.CurrentBroker;
            Assert.Equal(db.Base, broker.ExecuteDataTable(CommandType.Text, "SELECT ID FROM dbo.MyTable WHERE ID = " + db.Base, "dt").Rows[0][0]);
            DataTable table = broker.ExecuteDataTable(CommandType.Text, "SELECT Name FROM dbo.MyTable WHERE ID = @ID", "dt",
                new[] { new SqlParameter("@ID", db.Base) });
            Assert.Equal("first", table.Rows[0][0]);
            Assert.Equal("dt", table.TableName);
            // ExecuteScalar returns the count as the string "2", not an int.
            Assert.Equal("2", broker.ExecuteScalar(CommandType.Text, "SELECT count(*) FROM dbo.MyTable WHERE ID IN (@A, @B)",
                new[] { new SqlParameter("@A", db.Base), new SqlParameter("@B", db.Base + 1) }));
            // ExecuteNonQuery returns the affected-row count. ExecuteNonQueryWithTrans also
            // returns 1 when no explicit transaction has been begun.
            Assert.Equal(1, broker.ExecuteNonQuery(CommandType.Text, "INSERT INTO dbo.MyTable (ID, Name) VALUES (@ID, 'broker')",
                new[] { new SqlParameter("@ID", db.Base + 4) }));
            Assert.Equal(1, broker.ExecuteNonQueryWithTrans(CommandType.Text, "UPDATE dbo.MyTable SET Name = 'again' WHERE ID = @ID",
                new[] { new SqlParameter("@ID", db.Base + 4) }));
            // A null parameter array is accepted.
            Assert.Equal("again", broker.ExecuteScalar(CommandType.Text, "SELECT Name FROM dbo.MyTable WHERE ID = " + (db.Base + 4), null));
        }

        [Fact]
        public void ExecuteNonQuery_GivesStoredProcedureOutputBack()
        {
            // Runs the procedure once through DBEngine to learn its affected-record count, so the
            // broker's return value can be compared against it.
            DBEngine engine = DBEngineTests.Engine();
            engine.AddParameters("@strTableName", "engine" + db.Base);
            engine.AddParameters("@intIncrement", 1);
            engine.AddOutputParameters("@intSeqNum", BaseEnum.eDataType.Integer, 4);
            engine.ExecuteStoredProc("sp_Gen_GetMaxSeqNo");
            int affected = engine.GetAffectedRecord;
            engine.EndTrans();
            IDBAccess broker = DBBrokerManager.CurrentBroker;
            SqlParameter output = new SqlParameter("@intSeqNum", SqlDbType.Int) { Direction = ParameterDirection.Output };
            // "broker"+Base is a fresh sequence, so an increment of 2 sets the output to 2. The
            // second call on the same name raises it to 4.
            Assert.Equal(affected, broker.ExecuteNonQuery(CommandType.StoredProcedure, "sp_Gen_GetMaxSeqNo",
                new[] { new SqlParameter("@strTableName", "broker" + db.Base), new SqlParameter("@intIncrement", 2), output }));
            Assert.Equal(2, output.Value);
            output = new SqlParameter("@intSeqNum", SqlDbType.Int) { Direction = ParameterDirection.Output };
            Assert.Equal(affected, broker.ExecuteNonQueryWithTrans(CommandType.StoredProcedure, "sp_Gen_GetMaxSeqNo",
                new[] { new SqlParameter("@strTableName", "broker" + db.Base), new SqlParameter("@intIncrement", 2), output }));
            Assert.Equal(4, output.Value);
        }

        [Fact]
        public void ExecuteNonQuery_RollsBackItsOwnWorkOnError()
        {
            IDBAccess broker = DBBrokerManager.CurrentBroker;
            // The batch inserts Base+5 and then divides by zero. The SqlException must propagate,
            // and the following count of "0" shows the insert was undone.
            Assert.Throws<SqlException>(() => broker.ExecuteNonQuery(CommandType.Text,
                "INSERT INTO dbo.MyTable (ID) VALUES (" + (db.Base + 5) + "); SELECT 1/0", null));
            Assert.Equal("0", broker.ExecuteScalar(CommandType.Text, "SELECT count(*) FROM dbo.MyTable WHERE ID = " + (db.Base + 5), null));
        }

        [Fact]
        public void DirectQueries_FrmTestSourceCodeAndTestDBForWinform_ReadTheConnectionStringSetting()
        {
            foreach (Type form in new[] { typeof(FrmTestSourceCode.frmTest), typeof(TestDBForWinform.FrmTest) })
            {
                // Calls each form's private static GetTable with a null argument. The test passes
                // if neither call throws.
                form.GetMethod("GetTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { null });
            }
        }

        [Fact]
        public void TransactionMethods_GovernTheWorkBetweenThem()
        {
            IDBAccess broker = DBBrokerManager.CurrentBroker;
            // The first pass rolls back its insert at Base+6, and the second commits its insert at
            // Base+7.
            foreach (bool commit in new[] { false, true })
            {
                int id = db.Base + (commit ? 7 : 6);
                // BeginTransaction is called twice in a row without error, and the single rollback
                // or commit later still decides the insert.
                broker.BeginTransaction();
                broker.BeginTransaction();
                broker.ExecuteNonQueryWithTrans(CommandType.Text, "INSERT INTO dbo.MyTable (ID, Name) VALUES (" + id + ", 'trans')", null);
                // The read runs before the transaction ends and already sees the uncommitted row.
                Assert.Equal("trans", broker.ExecuteScalar(CommandType.Text, "SELECT Name FROM dbo.MyTable WHERE ID = " + id, null));
                if (commit) broker.CommitTransaction(); else broker.RollbackTransaction();
                Assert.Equal(commit ? "1" : "0", broker.ExecuteScalar(CommandType.Text, "SELECT count(*) FROM dbo.MyTable WHERE ID = " + id, null));
            }
        }

        [Fact]
        public void TransactionMethods_ReportTheirFailures()
        {
            // With a wrong password, both BeginTransaction and ExecuteNonQueryWithTrans surface a
            // SqlException.
            SQLDBAccess access = new SQLDBAccess();
            access.SetConnectionInfo(new DBConnInfo { ConnectionString = DbFixture.ConnStr.Replace("Password=obrerix", "Password=wrong") });
            Assert.Throws<SqlException>(() => access.BeginTransaction());
            Assert.Throws<SqlException>(() => access.ExecuteNonQueryWithTrans(CommandType.Text, "SELECT 1", null));

            // The same object takes new connection info. After a failed statement inside its
            // transaction, CommitTransaction throws, yet ExecuteScalar still returns "7".
            access.SetConnectionInfo(new DBConnInfo { ConnectionString = DbFixture.ConnStr });
            access.BeginTransaction();
            Assert.Throws<SqlException>(() => access.ExecuteNonQueryWithTrans(CommandType.Text, "INSERT INTO dbo.NoSuchTable VALUES (1)", null));
            Assert.ThrowsAny<Exception>(() => access.CommitTransaction());
            Assert.Equal("7", access.ExecuteScalar(CommandType.Text, "SELECT 7", null));
        }

        [Fact]
        public void CurrentBroker_IsOnePerThread()
        {
            IDBAccess other = null;
            // CurrentBroker is read on another thread. The same thread gets the same instance
            // twice, but the other thread's instance differs.
            Thread thread = new Thread(() => other = DBBrokerManager.CurrentBroker);
            thread.Start();
            thread.Join();
            Assert.Same(DBBrokerManager.CurrentBroker, DBBrokerManager.CurrentBroker);
            Assert.NotSame(DBBrokerManager.CurrentBroker, other);
        }

        [Fact]
        public void ExecuteReader_ReadsByName_AndClosingClosesTheConnection()
        {
            // The cast exposes the by-name getters; the reflection lookup below treats the same
            // object as a SqlDataReaderWrapper.
            TSDbDataReader reader = (TSDbDataReader)DBBrokerManager.CurrentBroker.ExecuteReader(CommandType.Text,
                "SELECT ID, Name FROM dbo.MyTable WHERE ID IN (@A, @B) ORDER BY ID",
                new[] { new SqlParameter("@A", db.Base), new SqlParameter("@B", db.Base + 1) });
            Assert.True(reader.Read());
            Assert.Equal(db.Base, reader.GetInt32("ID"));
            // GetString returns the stored value when it is not NULL, the given default ("none")
            // for a NULL, and "" when no default is passed.
            Assert.Equal("first", reader.GetString("Name", "none"));
            Assert.True(reader.Read());
            Assert.Equal("none", reader.GetString("Name", "none"));
            Assert.Equal("", reader.GetString("Name"));
            // The wrapper's private connection is captured so the test can check that Close on the
            // reader also closes it.
            SqlConnection conn = (SqlConnection)typeof(SqlDataReaderWrapper).GetField("_sqlConnection",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(reader);
            reader.Close();
            Assert.Equal(ConnectionState.Closed, conn.State);
        }

        [Fact]
        public void ExecuteReader_FromXmlConfigFile()
        {
            SQLDBAccess access = new SQLDBAccess();
            // Connection details come from the XML file's ConnStr under the Sys element, read as
            // plain text because IsConnStrEncrypted is false.
            access.SetConnectionInfo(new DBConnInfo
            {
                ConfigFile = DbFixture.XmlConfig("Sys", "Data Source=127.0.0.1,1433;Initial Catalog=My;User ID=obrerix;Password=obrerix"),
                SystemName = "Sys",
                IsConnStrEncrypted = false,
            });
            // The using block disposes the reader after the single row has been read.
            using (DbDataReader reader = access.ExecuteReader(CommandType.Text, "SELECT Name FROM dbo.MyTable WHERE ID = " + db.Base, null))
            {
                Assert.True(reader.Read());
                Assert.Equal("first", reader.GetString(0));
            }
        }
    }
}
