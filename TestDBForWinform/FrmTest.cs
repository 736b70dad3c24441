/*
 * Two buttons on a Windows Forms test form each run a load loop on a thread-pool thread that reads
 * dbo.MyTable into a DataTable. One loop calls DBBrokerManager.CurrentBroker 1000 times, and the
 * other opens its own SqlConnection 100 times through GetTable. Each loop shows "OK" when it
 * finishes, or shows the message of the first exception, which stops that loop. No result table is
 * kept.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Obrerix.Common.DBAccessBroker;
using System.Threading;
using System.Configuration;

namespace TestDBForWinform
{
    public class FrmTest : Form
    {
        private Button btnTest;
        private Button btnTestMyself;
        private IContainer components = null;

        public FrmTest()
        {
            InitializeComponent();
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            // Queuing the loop on the thread pool keeps the UI thread from blocking while it runs.
            ThreadPool.QueueUserWorkItem((obj) =>
                {
                    try
                    {
                        for (int i = 0; i < 1000; i++)
                        {
                            string strSql = "SELECT * FROM dbo.MyTable";
                            // The returned table is thrown away, so each pass only calls the
                            // broker.
                            var dt = DBBrokerManager.CurrentBroker.ExecuteDataTable(CommandType.Text, strSql, "dt");

                        }
                        MessageBox.Show("OK");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                });
        }

        private void btnTestMyself_Click(object sender, EventArgs e)
        {
            // 自己直接取库不用DBBrokerManager类库
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                try
                {
                    for (int i = 0; i < 100; i++)
                    {
                        // GetTable ignores its argument, so passing this does not change the
                        // query.
                        GetTable(this);
                    }
                    MessageBox.Show("OK");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            });
        }

        static void GetTable(object obj)
        {
            DataTable dt = new DataTable();
            // The connection string named "My" is read again on every call. If that entry is
            // missing, a NullReferenceException reaches the caller's catch.
            string connString = ConfigurationManager.ConnectionStrings["My"].ConnectionString;
            // Disposing closes the connection each call, so every call opens a connection again.
            using (SqlConnection conn = new SqlConnection(connString))
            {
                conn.Open();
                SqlCommand sqlCom = conn.CreateCommand();
                sqlCom.CommandText = "SELECT * FROM dbo.MyTable";
                SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCom);
                // Fill loads the rows into a local table, which is dropped when the method
                // returns.
                sqlAdapter.Fill(dt);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both buttons get their click handlers here, so the tests can only start once the form is
        /// built.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnTest = new Button();
            this.btnTestMyself = new Button();
            this.SuspendLayout();
            // 
            // btnTest
            // 
            this.btnTest.Location = new Point(76, 86);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new Size(90, 35);
            this.btnTest.TabIndex = 0;
            this.btnTest.Text = "自己的类库";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new EventHandler(this.btnTest_Click);
            // 
            // btnTestMyself
            // 
            this.btnTestMyself.Location = new Point(182, 86);
            this.btnTestMyself.Name = "btnTestMyself";
            this.btnTestMyself.Size = new Size(127, 35);
            this.btnTestMyself.TabIndex = 1;
            this.btnTestMyself.Text = "自定义数据库类库";
            this.btnTestMyself.UseVisualStyleBackColor = true;
            this.btnTestMyself.Click += new EventHandler(this.btnTestMyself_Click);
            // 
            // FrmTest
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(416, 261);
            this.Controls.Add(this.btnTestMyself);
            this.Controls.Add(this.btnTest);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FrmTest";
            this.Text = "TestDB";
            this.ResumeLayout(false);
        }
    }
}
