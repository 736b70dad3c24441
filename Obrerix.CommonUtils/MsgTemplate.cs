/*
 * Shows a modal message dialog whose icon and buttons depend on a message category. A caller sets
 * the button caption properties and then calls a CallGenericMsg overload. That overload stores the
 * texts and category, has prepareBtns rearrange the two action buttons, sets the form height and
 * returns the result of ShowDialog. The pressed button's DialogResult decides that result, and the
 * button click handlers also write a static flag shared by all instances. ResetLanguage is a
 * separate static helper that sets the calling thread's UI culture from application settings.
 */
using System;
using System.Windows.Forms;
using System.Configuration;
using System.Drawing;
using System.ComponentModel;
using Obrerix.CommonUtils.Constant;
using Obrerix.CommonUtils;
using Obrerix.CommonUtils.Properties;

namespace Obrerix.CommonUtils
{
    public class MsgTemplate : Form
    {
        #region Instance var

        //Common data use
        //msg: for "Message"
        //attr: for "attribute"
        //tmp: for "temporary"
        

        /* Windows inputs & outputs*/
        public String ButtonOKText { get; set; }
        /// <summary>
        /// These captions, like ButtonOKText, are read when the dialog is prepared and when details
        /// are toggled, so set them before calling CallGenericMsg.
        /// </summary>
        public String ButtonCancelText { get; set; }
        public String ButtonHideDetailText { get; set; }
        public String ButtonShowDetailText { get; set; }

        private string mstrDescription;
        private string mstrTitle;

        /// <summary>
        /// Read by prepareBtns. Until a CallGenericMsg call sets it, it holds 0, which matches no
        /// case, so prepareBtns would leave both buttons out of the layout.
        /// </summary>
        private MsgConstant.eMsgType menumCategory;

        private static string mstrApplicationName;
        
        //msg packaging attr
        public static bool mbUserSelection;
        
        #endregion

        #region Designer var
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private TableLayoutPanel tblpMsgLayout;
        private Button btnAct2;
        private Button btnAct1;
        private Label lblMsgTitle;
        private Label lblMsgContent;
        private Label lblPicHolder;
        private TextBox txtDetailMsg;
        private Button btnHideDetail;
        

        #endregion Designer var

        #region Constructor

        public MsgTemplate()
        {
            InitializeComponent();
            loadResourceFiles();
        }

        #endregion Constructor
        
        #region miscellaneous

        /// <summary>
        /// Blocks until the dialog closes, then returns the pressed button's result: OK for Error,
        /// Warning and Info, or Yes or No for Decision. The category must be stored before
        /// prepareBtns runs, because prepareBtns switches on that field. The title appears only in
        /// the window caption, since the title label is hidden.
        /// </summary>
        public DialogResult CallGenericMsg(MsgConstant.eMsgType msgCategory, string msgDesc, string msgTitle)
        {

            this.mstrDescription = msgDesc;
            this.mstrTitle = msgTitle;
            this.menumCategory = msgCategory;

            prepareBtns();

            this.lblMsgTitle.Visible = false;
            this.Text = this.mstrTitle;
            this.lblMsgTitle.Text = this.mstrTitle;
            this.lblMsgContent.Text = msgDesc;

            this.btnHideDetail.Visible = false;
            this.txtDetailMsg.Visible = false;

            // A height of 300 pixels leaves out the hidden detail box row.
            this.Height = 300;

            return this.ShowDialog();

        }

        /// <summary>
        /// msgDetails must not be null, because Trim is called on it. Whitespace-only details count
        /// as none, so "  " gives the 300-pixel form, while any visible text gives the 460-pixel
        /// form with the hide-details button.
        /// </summary>
        public DialogResult CallGenericMsg(MsgConstant.eMsgType msgCategory, string msgDesc, string msgTitle, string msgDetails)
        {

            this.mstrDescription = msgDesc;
            this.mstrTitle = msgTitle;
            this.menumCategory = msgCategory;

            prepareBtns();

            this.Text = this.mstrTitle;
            this.lblMsgTitle.Visible = false;
            this.lblMsgTitle.Text = this.mstrTitle;
            this.lblMsgContent.Text = msgDesc;

            if (msgDetails.Trim().Length > 0)
            {
                this.btnHideDetail.Text = ButtonHideDetailText;
                this.btnHideDetail.Visible = true;
                this.Height = 460;
                this.txtDetailMsg.Visible = true;
                this.txtDetailMsg.Text = msgDetails;
            }
            else
            {
                this.btnHideDetail.Visible = false;
                this.Height = 300;
                this.txtDetailMsg.Visible = false;
            }

            return this.ShowDialog();

        }

        /// <summary>
        /// Takes both action buttons out of the table and adds them back at cells chosen by
        /// menumCategory, so one instance can be reused with another category. Error, Warning and
        /// Info place btnAct1 alone across columns 1 and 2 of the four-column table, centred by
        /// Anchor None, and hide btnAct2. Decision puts btnAct1 across columns 0 and 1 anchored
        /// right, and btnAct2 across columns 2 and 3 anchored left, with 10-pixel inner margins
        /// leaving a 20-pixel gap between them.
        /// </summary>
        public void prepareBtns()
        {
            this.tblpMsgLayout.Controls.Remove(this.btnAct1);
            this.tblpMsgLayout.Controls.Remove(this.btnAct2);

            // Margins are cleared first so the Decision margins do not carry over into a later
            // single-button layout.
            this.btnAct1.Margin = new Padding(0, 0, 0, 0);
            this.btnAct2.Margin = new Padding(0, 0, 0, 0);

            switch (menumCategory)
            {
                case MsgConstant.eMsgType.Error:

                    this.lblPicHolder.Image = Resources.icon_error;
                    this.btnAct1.Name = "msgBtnOK";
                    this.btnAct1.Text = ButtonOKText;
                    this.btnAct1.DialogResult = DialogResult.OK;

                    this.btnAct2.Visible = false;
                    this.tblpMsgLayout.Controls.Add(this.btnAct1, 1, 2);
                    this.btnAct1.Anchor = AnchorStyles.None;
                    this.tblpMsgLayout.SetColumnSpan(btnAct1, 2);

                    break;

                case MsgConstant.eMsgType.Warning:

                    this.lblPicHolder.Image = Resources.icon_exclamation;
                    this.btnAct1.Name = "msgBtnOK";
                    this.btnAct1.Text = ButtonOKText;
                    this.btnAct1.DialogResult = DialogResult.OK;

                    this.btnAct2.Visible = false;
                    this.tblpMsgLayout.Controls.Add(this.btnAct1, 1, 2);
                    this.btnAct1.Anchor = AnchorStyles.None;
                    this.tblpMsgLayout.SetColumnSpan(btnAct1, 2);

                    break;

                case MsgConstant.eMsgType.Info:

                    this.lblPicHolder.Image = Resources.icon_info;
                    this.btnAct1.Name = "msgBtnOK";
                    this.btnAct1.Text = ButtonOKText;
                    this.btnAct1.DialogResult = DialogResult.OK;

                    this.btnAct2.Visible = false;
                    this.tblpMsgLayout.Controls.Add(this.btnAct1, 1, 2);
                    this.btnAct1.Anchor = AnchorStyles.None;
                    this.tblpMsgLayout.SetColumnSpan(btnAct1, 2);

                    break;

                case MsgConstant.eMsgType.Decision:

                    this.lblPicHolder.Image = Resources.icon_question;

                    this.btnAct1.Visible = true;
                    this.btnAct1.Name = "msgBtnYes";
                    this.btnAct1.Text = ButtonOKText;
                    this.btnAct1.DialogResult = DialogResult.Yes;
                    this.tblpMsgLayout.Controls.Add(this.btnAct1, 0, 2);
                    this.btnAct1.Anchor = AnchorStyles.Right;
                    this.btnAct1.Margin = new Padding(0, 0, 10, 0);
                    this.tblpMsgLayout.SetColumnSpan(btnAct1, 2);

                    this.btnAct2.Visible = true;
                    this.btnAct2.Name = "msgBtnNo";
                    this.btnAct2.Text = ButtonCancelText;
                    this.btnAct2.DialogResult = DialogResult.No;
                    this.tblpMsgLayout.Controls.Add(this.btnAct2, 2, 2);
                    this.btnAct2.Anchor = AnchorStyles.Left;
                    this.btnAct2.Margin = new Padding(10, 0, 0, 0);
                    this.tblpMsgLayout.SetColumnSpan(btnAct2, 2);

                    break;
            }

            // Requests a repaint of the icon label with the newly chosen image.
            lblPicHolder.Invalidate();
        }

        
        #endregion miscellaneous

        #region Events-UI

        /// <summary>
        /// Switches the detail box and the button caption between the hide and show states. Hiding
        /// shrinks the form to 310 pixels, and showing restores 460.
        /// </summary>
        private void btnHideDetail_Click(object sender, EventArgs e)
        {
            if (this.txtDetailMsg.Visible)
            {
                this.btnHideDetail.Text = ButtonShowDetailText;
                this.txtDetailMsg.Visible = false;
                this.Height = 310;
            }
            else
            {
                this.btnHideDetail.Text = ButtonHideDetailText;
                this.txtDetailMsg.Visible = true;
                this.Height = 460;
            }
        }

        #endregion Events-UI

        /// <summary>
        /// Falls back to "POS" when the ApplicationName setting is missing or empty.
        /// </summary>
        private void loadResourceFiles()
        {            
            mstrApplicationName = ConfigurationSettings.AppSettings["ApplicationName"];

            if (string.IsNullOrEmpty(mstrApplicationName))
            {
                mstrApplicationName = "POS";
            }
        }

        /// <summary>
        /// Builds the key from the enum number, so Language2 reads the LanguageCulture2 setting.
        /// Only the calling thread's UI culture changes. A missing setting passes null to
        /// CultureInfo, which throws ArgumentNullException.
        /// </summary>
        public static void ResetLanguage(MsgConstant.eLanguageCulture lang)
        {
            string culture = ConfigurationSettings.AppSettings["LanguageCulture" + (int)lang];
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
        }

        #region Clean Up

        /// <summary>
        /// The flag is static, so it is shared by all instances and keeps the last click from any
        /// of them. Here it records the second button, which is No in the Decision layout.
        /// </summary>
        private void btnAct2_Click(object sender, EventArgs e)
        {
            mbUserSelection = false;
        }

        /// <summary>
        /// Records a click on the first button, OK or Yes, in the same static flag.
        /// </summary>
        private void btnAct1_Click(object sender, EventArgs e)
        {
            mbUserSelection = true;
        }

        /// <summary>
        /// Disposes the designer container only when called from Dispose rather than a finalizer,
        /// then lets the base form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
           if (disposing && (components != null))
            {
                components.Dispose();
            }
           base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsgTemplate));
            this.tblpMsgLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblMsgTitle = new System.Windows.Forms.Label();
            this.lblMsgContent = new System.Windows.Forms.Label();
            this.lblPicHolder = new System.Windows.Forms.Label();
            this.txtDetailMsg = new System.Windows.Forms.TextBox();
            this.btnHideDetail = new System.Windows.Forms.Button();
            this.btnAct1 = new System.Windows.Forms.Button();
            this.btnAct2 = new System.Windows.Forms.Button();
            this.tblpMsgLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblpMsgLayout
            // 
            this.tblpMsgLayout.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.tblpMsgLayout.ColumnCount = 4;
            this.tblpMsgLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblpMsgLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblpMsgLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblpMsgLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblpMsgLayout.Controls.Add(this.lblMsgTitle, 0, 0);
            this.tblpMsgLayout.Controls.Add(this.lblMsgContent, 1, 1);
            this.tblpMsgLayout.Controls.Add(this.lblPicHolder, 0, 1);
            this.tblpMsgLayout.Controls.Add(this.txtDetailMsg, 0, 4);
            this.tblpMsgLayout.Controls.Add(this.btnHideDetail, 2, 3);
            this.tblpMsgLayout.Controls.Add(this.btnAct1, 0, 2);
            this.tblpMsgLayout.Controls.Add(this.btnAct2, 2, 2);
            this.tblpMsgLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblpMsgLayout.ForeColor = System.Drawing.Color.Red;
            this.tblpMsgLayout.Location = new System.Drawing.Point(1, 1);
            this.tblpMsgLayout.Margin = new System.Windows.Forms.Padding(0);
            this.tblpMsgLayout.Name = "tblpMsgLayout";
            this.tblpMsgLayout.RowCount = 5;
            this.tblpMsgLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblpMsgLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 170F));
            this.tblpMsgLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tblpMsgLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblpMsgLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblpMsgLayout.Size = new System.Drawing.Size(448, 458);
            this.tblpMsgLayout.TabIndex = 2;
            // 
            // lblMsgTitle
            // 
            this.lblMsgTitle.AutoSize = true;
            this.lblMsgTitle.BackColor = System.Drawing.Color.FromArgb(172, 184, 172);
            this.tblpMsgLayout.SetColumnSpan(this.lblMsgTitle, 4);
            this.lblMsgTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMsgTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblMsgTitle.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMsgTitle.ForeColor = System.Drawing.Color.FromArgb(64, 56, 81);
            this.lblMsgTitle.Location = new System.Drawing.Point(0, 0);
            this.lblMsgTitle.Margin = new System.Windows.Forms.Padding(0);
            this.lblMsgTitle.Name = "lblMsgTitle";
            this.lblMsgTitle.Padding = new System.Windows.Forms.Padding(1);
            this.lblMsgTitle.Size = new System.Drawing.Size(448, 20);
            this.lblMsgTitle.TabIndex = 7;
            this.lblMsgTitle.Text = "Title";
            this.lblMsgTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMsgContent
            // 
            this.lblMsgContent.BackColor = System.Drawing.Color.Transparent;
            this.tblpMsgLayout.SetColumnSpan(this.lblMsgContent, 3);
            this.lblMsgContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMsgContent.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMsgContent.ForeColor = System.Drawing.Color.Black;
            this.lblMsgContent.Location = new System.Drawing.Point(115, 20);
            this.lblMsgContent.Name = "lblMsgContent";
            this.lblMsgContent.Padding = new System.Windows.Forms.Padding(20, 30, 0, 0);
            this.lblMsgContent.Size = new System.Drawing.Size(330, 170);
            this.lblMsgContent.TabIndex = 8;
            // 
            // lblPicHolder
            // 
            this.lblPicHolder.AutoSize = true;
            this.lblPicHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPicHolder.ForeColor = System.Drawing.Color.Black;
            this.lblPicHolder.Image = global::Obrerix.CommonUtils.Properties.Resources.icon_info;
            this.lblPicHolder.Location = new System.Drawing.Point(3, 20);
            this.lblPicHolder.Name = "lblPicHolder";
            this.lblPicHolder.Size = new System.Drawing.Size(106, 170);
            this.lblPicHolder.TabIndex = 10;
            // 
            // txtDetailMsg
            // 
            this.tblpMsgLayout.SetColumnSpan(this.txtDetailMsg, 4);
            this.txtDetailMsg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDetailMsg.Location = new System.Drawing.Point(3, 294);
            this.txtDetailMsg.Multiline = true;
            this.txtDetailMsg.Name = "txtDetailMsg";
            this.txtDetailMsg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDetailMsg.Size = new System.Drawing.Size(442, 194);
            this.txtDetailMsg.TabIndex = 11;
            // 
            // btnHideDetail
            // 
            this.btnHideDetail.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tblpMsgLayout.SetColumnSpan(this.btnHideDetail, 2);
            this.btnHideDetail.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnHideDetail.ForeColor = System.Drawing.Color.Black;
            this.btnHideDetail.Location = new System.Drawing.Point(293, 255);
            this.btnHideDetail.Margin = new System.Windows.Forms.Padding(5);
            this.btnHideDetail.Name = "btnHideDetail";
            this.btnHideDetail.Size = new System.Drawing.Size(150, 31);
            this.btnHideDetail.TabIndex = 12;
            this.btnHideDetail.Text = "Hide Details >>";
            this.btnHideDetail.UseVisualStyleBackColor = true;
            this.btnHideDetail.Click += new System.EventHandler(this.btnHideDetail_Click);
            // 
            // btnAct1
            // 
            this.btnAct1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnAct1.BackColor = System.Drawing.Color.White;
            this.btnAct1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnAct1.BackgroundImage")));
            this.btnAct1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tblpMsgLayout.SetColumnSpan(this.btnAct1, 2);
            this.btnAct1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAct1.FlatAppearance.BorderSize = 0;
            this.btnAct1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold);
            this.btnAct1.ForeColor = System.Drawing.Color.Black;
            this.btnAct1.Location = new System.Drawing.Point(39, 192);
            this.btnAct1.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.btnAct1.Name = "btnAct1";
            this.btnAct1.Size = new System.Drawing.Size(175, 55);
            this.btnAct1.TabIndex = 1;
            this.btnAct1.Text = "OK";
            this.btnAct1.UseVisualStyleBackColor = false;
            this.btnAct1.Click += new System.EventHandler(this.btnAct1_Click);
            // 
            // btnAct2
            // 
            this.btnAct2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnAct2.BackColor = System.Drawing.Color.White;
            this.btnAct2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnAct2.BackgroundImage")));
            this.btnAct2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tblpMsgLayout.SetColumnSpan(this.btnAct2, 2);
            this.btnAct2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAct2.FlatAppearance.BorderSize = 0;
            this.btnAct2.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold);
            this.btnAct2.ForeColor = System.Drawing.Color.Black;
            this.btnAct2.Location = new System.Drawing.Point(234, 192);
            this.btnAct2.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.btnAct2.Name = "btnAct2";
            this.btnAct2.Size = new System.Drawing.Size(175, 55);
            this.btnAct2.TabIndex = 0;
            this.btnAct2.Text = "Cancel";
            this.btnAct2.UseVisualStyleBackColor = false;
            this.btnAct2.Click += new System.EventHandler(this.btnAct2_Click);
            // 
            // MsgTemplate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.FromArgb(136, 152, 185);
            this.ClientSize = new System.Drawing.Size(450, 460);
            this.ControlBox = false;
            this.Controls.Add(this.tblpMsgLayout);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.HelpButton = true;
            this.Name = "MsgTemplate";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Title";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.PapayaWhip;
            this.tblpMsgLayout.ResumeLayout(false);
            this.tblpMsgLayout.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
