/*
 * A test form runs the same SELECT against dbo.MyTable in three ways and shows "OK" or the
 * exception text in a message box. One button queries once on the UI thread through the broker's
 * CurrentBroker, another repeats that query 1000 times on a pool thread, and a third opens its own
 * SqlConnection 100 times on a pool thread using the "My" connection string. A static extension
 * copies DataTable rows into new objects by matching property names to column names, ignoring
 * case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Data.SqlClient;
using System.Reflection;
using System.Configuration;

using Obrerix.Common.DBAccessBroker;

namespace FrmTestSourceCode
{
    public static class My {
        #region 定义一个通用的类创建方式
        /// <summary>
        /// 根据DataTable构建类的集合
        /// </summary>
        public static List<T> ConvertEntity<T>(this object obj, DataTable table) where T : new()
        {
            // Builds one entity per row, so an empty table gives an empty list, not null.
            List<T> lt = new List<T>();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                T entity = new T();
                //获取type类型的所有属性
                Type type = typeof(T);
                //获取类的属性
                PropertyInfo[] proInfos = type.GetProperties();

                //添加一条记录  Sets the value of the property.
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    //赋值  //获取所有的属性
                    foreach (var p in proInfos)
                    {
                        // Names are compared after ToUpper, so a property "Id" takes column "ID".
                        // Properties with no matching column keep their default values.
                        if (p.Name.ToUpper() == table.Columns[j].ColumnName.ToUpper())
                        {
                            // The cell is assigned without conversion, so its runtime type must
                            // fit the property type or SetValue throws.
                            p.SetValue(entity, table.Rows[i][j], null);
                        }
                    }
                }
                lt.Add(entity);
            }

            return lt;

        }
        #endregion
    }
    public partial class frmTest : Form
    {
        public frmTest()
        {
 
            InitializeComponent();
        }
        /// <summary>
        /// 循环操作(封装)
        /// </summary>
        private void btnTestDB_Click(object sender, EventArgs e)
        {
            // Queries run on a pool thread so the form stays responsive. MessageBox.Show from this
            // thread opens a box with no owner form.
            ThreadPool.QueueUserWorkItem((obj) =>
                {
                    try
                    {
                        // Each result table is dropped at once; the loop only repeats the broker
                        // call.
                        for (int i = 0; i < 1000; i++)
                        {
                            string sql = "SELECT * FROM dbo.MyTable";
                            DataTable dataTable = DBBrokerManager.CurrentBroker.ExecuteDataTable(CommandType.Text, sql, "dt");

                        }
                        MessageBox.Show("OK");
                    }
                    catch (SqlException ex)
                    {
                        // The inner message is appended with no separator.
                        MessageBox.Show(ex.Message + (ex.InnerException != null ? ex.InnerException.Message : string.Empty));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + (ex.InnerException != null ? ex.InnerException.Message : string.Empty));
                    }
                });
              
        }

        /// <summary>
        /// 自定义的函数
        /// </summary>
        private void btnMyTest_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
                {
                    try
                    {
                            for (int i = 0; i < 100; i++)
                            {
                                // GetTable ignores the form passed to it.
                                GetTable(this);

                            }
                        MessageBox.Show("OK");
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Show(ex.Message+"\n"+(ex.InnerException != null ? ex.InnerException.Message : string.Empty));
                    }
                });

        }

        private static void GetTable(object obj)
        {
            DataTable dataTable = new DataTable();
            // If the "My" entry is missing, this lookup throws before any connection opens.
            string connStr = ConfigurationManager.ConnectionStrings["My"].ConnectionString;
            // The using block closes the connection even when Fill throws, and every call opens a
            // fresh connection.
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                command.CommandText = "SELECT * FROM dbo.MyTable";
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                // The filled table is dropped when the method returns.
                adapter.Fill(dataTable);
            }
        }
        /// <summary>
        /// 单个操作
        /// </summary>
        private void btnSingleTest_Click(object sender, EventArgs e)
        {
            // This runs on the UI thread, so the form blocks until the query finishes.
            try
            {
                string sql = "SELECT * FROM dbo.MyTable";
                DataTable dataTable = DBBrokerManager.CurrentBroker.ExecuteDataTable(CommandType.Text, sql, "dt");
                MessageBox.Show("OK");
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
