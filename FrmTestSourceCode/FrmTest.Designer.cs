namespace FrmTestSourceCode
{
    partial class frmTest
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnTestDB = new System.Windows.Forms.Button();
            this.btnMyTest = new System.Windows.Forms.Button();
            this.btnSingleTest = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnTestDB
            // 
            this.btnTestDB.Location = new System.Drawing.Point(12, 43);
            this.btnTestDB.Name = "btnTestDB";
            this.btnTestDB.Size = new System.Drawing.Size(184, 43);
            this.btnTestDB.TabIndex = 0;
            this.btnTestDB.Text = "(循环)Test封装的数据库操作";
            this.btnTestDB.UseVisualStyleBackColor = true;
            this.btnTestDB.Click += new System.EventHandler(this.btnTestDB_Click);
            // 
            // btnMyTest
            // 
            this.btnMyTest.Location = new System.Drawing.Point(227, 43);
            this.btnMyTest.Name = "btnMyTest";
            this.btnMyTest.Size = new System.Drawing.Size(111, 43);
            this.btnMyTest.TabIndex = 1;
            this.btnMyTest.Text = "自定义的操作";
            this.btnMyTest.UseVisualStyleBackColor = true;
            this.btnMyTest.Click += new System.EventHandler(this.btnMyTest_Click);
            // 
            // btnSingleTest
            // 
            this.btnSingleTest.Location = new System.Drawing.Point(374, 43);
            this.btnSingleTest.Name = "btnSingleTest";
            this.btnSingleTest.Size = new System.Drawing.Size(105, 43);
            this.btnSingleTest.TabIndex = 2;
            this.btnSingleTest.Text = "单个调用";
            this.btnSingleTest.UseVisualStyleBackColor = true;
            this.btnSingleTest.Click += new System.EventHandler(this.btnSingleTest_Click);
            // 
            // frmTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(536, 159);
            this.Controls.Add(this.btnSingleTest);
            this.Controls.Add(this.btnMyTest);
            this.Controls.Add(this.btnTestDB);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmTest";
            this.Text = "FrmTest";
            this.ResumeLayout(false);

        }



        #endregion

        private System.Windows.Forms.Button btnTestDB;
        private System.Windows.Forms.Button btnMyTest;
        private System.Windows.Forms.Button btnSingleTest;
    }
}
