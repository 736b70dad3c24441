/*
 * Shows a fixed-size modal keypad that collects a masked code, from its buttons or from typed
 * keys, and passes it to OnAuthorise with the privilege type and option bit given to
 * ShowAuthPanel. A non-null answer closes the dialog with OK and becomes ShowAuthPanel's return
 * value. A null answer clears the input and shows the incorrect-code message. loadStyle reads
 * AuthControlStyle, so that style must be set before loadStyle is called. In card-reader mode, a
 * long pause between keys starts the input again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obrerix.CommonUtils.Constant;
using Obrerix.CommonUtils.Properties;

namespace Obrerix.CommonUtils
{
    /// <summary>
    /// Modal numpad panel that asks for an authorization code and hands it to OnAuthorise.
    /// A card reader types like a keyboard, so keystrokes fill the input as the numpad does.
    /// </summary>
    public class FrmCmnAuthControl : Form
    {
        #region Instance var

        /// <summary>
        /// With several subscribers, only the last handler's return value is kept, as with any
        /// multicast delegate.
        /// </summary>
        public event AuthorizationHandler OnAuthorise;
        public CmnAuthControlStyle AuthControlStyle { get; set; }

        /// <summary>
        /// The privilege type and option bit are kept from ShowAuthPanel and passed unchanged to
        /// OnAuthorise.
        /// </summary>
        private int mintPrivilegeType;
        private int mintOptionBit;
        /// <summary>
        /// Card-reader mode selects the swipe prompt and turns on the reset after a pause between
        /// keys.
        /// </summary>
        private bool mblnIsMsr;
        private object mobjReturn;
        /// <summary>
        /// MinValue makes the first key in card-reader mode count as coming after a long pause, so
        /// the box is emptied before it.
        /// </summary>
        private DateTime mdtLastKey = DateTime.MinValue;

        #endregion

        #region Designer var

        private System.ComponentModel.IContainer components = null;

        private Label lblCaption;
        private Label lblInfo;
        private TextBox txtInput;
        private Button[] btnNumpad;
        private Button btnBackSpace;
        private Button btnEnter;
        private Button btnCancel;

        #endregion Designer var

        #region Constructor

        public FrmCmnAuthControl()
        {
            InitializeComponent();
            // The tick and cross images are set after InitializeComponent creates the Enter and
            // Cancel buttons, which have no text of their own.
            this.btnEnter.Image = CmnAuthControlLogic.GetInstance().ResizeImage(null, Resources.tick, CmnAuthConstant.intNewWidth, CmnAuthConstant.intMaxHeight, true);
            this.btnCancel.Image = CmnAuthControlLogic.GetInstance().ResizeImage(null, Resources.cross, CmnAuthConstant.intNewWidth, CmnAuthConstant.intMaxHeight, true);
        }

        #endregion Constructor

        #region miscellaneous

        /// <summary>Show the panel modally and return what OnAuthorise answered, or null on Cancel</summary>
        public object ShowAuthPanel(string caption, int privilegeType, int optionBit, bool blnIsMsr)
        {
            this.mintPrivilegeType = privilegeType;
            this.mintOptionBit = optionBit;
            this.mblnIsMsr = blnIsMsr;
            // Cleared on each call, so a reused form does not return an earlier answer.
            this.mobjReturn = null;

            this.lblCaption.Text = caption;
            this.Text = caption;
            this.txtInput.Text = "";
            this.lblInfo.Text = blnIsMsr ? CmnAuthConstant.SwipeMsrMsg : CmnAuthConstant.AuthCodeMsg;

            // Blocks until a successful submit, Cancel or closing the window ends the dialog; only
            // a successful submit sets mobjReturn, so the other two return null.
            this.ShowDialog();
            return this.mobjReturn;
        }

        /// <summary>
        /// Apply AuthControlStyle; a back colour left as Color.Empty keeps the panel's own.
        /// </summary>
        public void loadStyle()
        {
            CmnAuthControlStyle objStyle = this.AuthControlStyle;

            if (objStyle.AuthControlBgColor != Color.Empty)
                this.BackColor = objStyle.AuthControlBgColor;

            // An explicit BtnFont takes precedence; otherwise one font is built from family, size
            // and style, and all buttons share that one Font object.
            Font objBtnFont = objStyle.BtnFont ?? new Font(objStyle.BtnFontFamily, objStyle.BtnFontSize, objStyle.BtnFontStyle);
            // Only the form's direct children are visited, and this reaches every keypad button
            // because newNumpadButton adds each one straight to Controls.
            foreach (Control objCtl in this.Controls)
            {
                if (objCtl is Button)
                {
                    if (objStyle.BtnBgColor != Color.Empty)
                        objCtl.BackColor = objStyle.BtnBgColor;
                    objCtl.ForeColor = objStyle.BtnForeColor;
                    objCtl.Font = objBtnFont;
                }
            }

            if (objStyle.InputTxtBgColor != Color.Empty)
                this.txtInput.BackColor = objStyle.InputTxtBgColor;
            this.txtInput.ForeColor = objStyle.InputTxtForeColor;
            this.txtInput.Font = objStyle.InputTxtFont ?? new Font(objStyle.InputTxtFontFamily, objStyle.InputTxtFontSize, objStyle.InputTxtFontStyle);

            if (objStyle.InfoTxtBgColor != Color.Empty)
                this.lblInfo.BackColor = objStyle.InfoTxtBgColor;
            this.lblInfo.ForeColor = objStyle.InfoTxtForeColor;
            this.lblInfo.Font = objStyle.InfoTxtFont;
        }

        /// <summary>
        /// A non-null answer closes the panel; a null one, or no handler, asks again.
        /// </summary>
        private void submitAuthCode()
        {
            object objReturn = null;
            if (OnAuthorise != null)
                objReturn = OnAuthorise(this.txtInput.Text, this.mintPrivilegeType, this.mintOptionBit);

            if (objReturn != null)
            {
                this.mobjReturn = objReturn;
                // Setting DialogResult on a modal form closes it, which returns control to
                // ShowAuthPanel.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                this.lblInfo.Text = CmnAuthConstant.IncorrectAuthCodeMsg;
                this.txtInput.Text = "";
            }
        }

        #endregion miscellaneous

        #region Events-UI

        private void btnNumpad_Click(object sender, EventArgs e)
        {
            Button objBtn = (Button)sender;
            // The three control buttons are recognised by Name; any other button appends its Text,
            // so a digit button adds its digit.
            switch (objBtn.Name)
            {
                case CmnAuthConstant.NumpadBackSpace:
                    this.txtInput.Text = CmnAuthControlLogic.GetInstance().RemoveLastChar(this.txtInput.Text);
                    break;
                case CmnAuthConstant.NumpadEnter:
                    submitAuthCode();
                    break;
                case CmnAuthConstant.NumpadCancel:
                    this.mobjReturn = null;
                    this.DialogResult = DialogResult.Cancel;
                    break;
                default:
                    this.txtInput.Text += objBtn.Text;
                    break;
            }
            // Keep the focus off the buttons, so Enter goes to the accept button.
            this.txtInput.Focus();
        }

        private void FrmCmnAuthControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Keys arrive here because KeyPreview is on, and the text box is read-only, so it
            // would not take typed input itself.
            if (e.KeyChar == '\b')
            {
                this.txtInput.Text = CmnAuthControlLogic.GetInstance().RemoveLastChar(this.txtInput.Text);
            }
            else if (e.KeyChar == '\r')
            {
                submitAuthCode();
            }
            else if (!char.IsControl(e.KeyChar))
            {
                // A card swipe types fast; a longer pause starts the code afresh.
                if (this.mblnIsMsr && (DateTime.Now - this.mdtLastKey).TotalMilliseconds > CmnAuthConstant.intAuthResetTime)
                {
                    this.txtInput.Text = "";
                }
                this.txtInput.Text += e.KeyChar;
            }
            // The time is updated for every key, control keys included, and Handled stops the
            // character from reaching the focused control.
            this.mdtLastKey = DateTime.Now;
            e.Handled = true;
        }

        #endregion Events-UI

        #region Clean Up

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
        /// Each button is 60 pixels high, wired to btnNumpad_Click and added directly to the form;
        /// TabStop false leaves the buttons out of the tab order.
        /// </summary>
        private Button newNumpadButton(string strName, string strText, int intLeft, int intTop, int intWidth)
        {
            Button objBtn = new System.Windows.Forms.Button();
            objBtn.Name = strName;
            objBtn.Text = strText;
            objBtn.Location = new System.Drawing.Point(intLeft, intTop);
            objBtn.Size = new System.Drawing.Size(intWidth, 60);
            objBtn.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            objBtn.TabStop = false;
            objBtn.Click += new System.EventHandler(this.btnNumpad_Click);
            this.Controls.Add(objBtn);
            return objBtn;
        }

        /// <summary>
        /// Digits sit in three columns 90 pixels wide, with rows 65 pixels apart. For 7, column (6
        /// % 3) = 0 gives left 10, and row 2 - 6 / 3 = 0 gives top 120, so 7 8 9 form the top row.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCaption = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.txtInput = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.lblCaption.Location = new System.Drawing.Point(10, 10);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(270, 30);
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new System.Drawing.Point(10, 45);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(270, 25);
            // 
            // txtInput
            // 
            this.txtInput.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
            this.txtInput.Location = new System.Drawing.Point(10, 75);
            this.txtInput.Name = "txtInput";
            this.txtInput.PasswordChar = '*';
            this.txtInput.ReadOnly = true;
            this.txtInput.Size = new System.Drawing.Size(270, 33);
            // 
            // numpad: 7 8 9 / 4 5 6 / 1 2 3 / BackSpace 0 Cancel / Enter
            // 
            this.btnNumpad = new Button[10];
            for (int i = 1; i <= 9; i++)
            {
                this.btnNumpad[i] = newNumpadButton("btnNum" + i, i.ToString(), 10 + ((i - 1) % 3) * 90, 120 + (2 - (i - 1) / 3) * 65, 90);
            }
            this.btnBackSpace = newNumpadButton(CmnAuthConstant.NumpadBackSpace, "<", 10, 315, 90);
            this.btnNumpad[0] = newNumpadButton("btnNum0", "0", 100, 315, 90);
            this.btnCancel = newNumpadButton(CmnAuthConstant.NumpadCancel, "", 190, 315, 90);
            this.btnEnter = newNumpadButton(CmnAuthConstant.NumpadEnter, "", 10, 380, 270);
            // 
            // FrmCmnAuthControl
            // 
            this.AcceptButton = this.btnEnter;
            this.ClientSize = new System.Drawing.Size(290, 450);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.txtInput);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCmnAuthControl";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FrmCmnAuthControl_KeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
