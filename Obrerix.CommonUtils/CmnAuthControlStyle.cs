/*
 * Holds colour and font settings for three parts of an authentication control (its buttons, input
 * text and info text) plus one background colour for the control itself. The constructor fills the
 * fore colours, font styles, sizes and families with defaults from the private fields and
 * constants, and leaves the three part background colours unassigned. Every property is a plain
 * stored value except InfoTxtFont, which is rebuilt from the info text family, size and style each
 * time it is read. BtnFont and InputTxtFont are stored on their own and do not follow the matching
 * family, size and style properties.
 */
using System.Drawing;

namespace Obrerix.CommonUtils
{
    /// <summary>
    /// Set Authentication Control style 
    /// </summary>
    public class CmnAuthControlStyle
    {
        /// <summary>
        /// These are fields rather than constants because Color is a struct, and C# allows const
        /// only for built-in types such as int, string and enums.
        /// </summary>
        private Color objDefaultBtnForeColor = Color.Black;
        private Color objDefaultTxtColor = Color.Black;
        private const System.Drawing.FontStyle objDefaultBtnFontStyle = FontStyle.Bold;
        private const System.Drawing.FontStyle objDefaultTxtFontStyle = FontStyle.Bold;
        /// <summary>
        /// These are whole numbers. For the info text they become the em size in points of the Font
        /// that InfoTxtFont builds.
        /// </summary>
        private const int intDefaultBtnFontSize = 20;
        private const int intDefaultTxtFontSize = 20;
        private const string strDefaultBtnFontName = "Tahoma";
        private const string strDefaultTxtFontName = "Tahoma";
        public CmnAuthControlStyle()
        {
            this.BtnForeColor = this.objDefaultBtnForeColor;
            this.InputTxtForeColor = this.objDefaultTxtColor;
            this.InfoTxtForeColor = this.objDefaultTxtColor;
            this.BtnFontStyle = objDefaultBtnFontStyle;
            this.InputTxtFontStyle = objDefaultTxtFontStyle;
            this.InfoTxtFontStyle = objDefaultTxtFontStyle;
            this.BtnFontSize = intDefaultBtnFontSize;
            this.InputTxtFontSize = intDefaultTxtFontSize;
            this.InfoTxtFontSize = intDefaultTxtFontSize;
            this.BtnFontFamily = strDefaultBtnFontName;
            this.InputTxtFontFamily = strDefaultTxtFontName;
            this.InfoTxtFontFamily = strDefaultTxtFontName;
            // BtnBgColor, InputTxtBgColor and InfoTxtBgColor are not set here, so they keep
            // default(Color). That equals Color.Empty, the same as this explicit value.
            this.AuthControlBgColor = Color.Empty;
        }
        #region button style
        private Color btnBgColor;
        public Color BtnBgColor
        {
            get { return btnBgColor; }
            set { btnBgColor = value; }
        }
        private Color btnForeColor;
        public Color BtnForeColor
        {
            get { return btnForeColor; }
            set { btnForeColor = value; }
        }
        private System.Drawing.FontStyle btnFontStyle;
        public System.Drawing.FontStyle BtnFontStyle
        {
            get { return btnFontStyle; }
            set { btnFontStyle = value; }
        }
        private int btnFontSize;
        public int BtnFontSize
        {
            get { return btnFontSize; }
            set { btnFontSize = value; }
        }
        private string btnFontFamily;
        public string BtnFontFamily
        {
            get { return btnFontFamily; }
            set { btnFontFamily = value; }
        }
        /// <summary>
        /// Stored independently of BtnFontFamily, BtnFontSize and BtnFontStyle, and null until
        /// assigned.
        /// </summary>
        private Font btnFont;
        public Font BtnFont
        {
            get { return btnFont; }
            set { btnFont = value; }
        }
        #endregion

        #region Input text style
        private Color inputTxtBgColor;
        public Color InputTxtBgColor
        {
            get { return inputTxtBgColor; }
            set { inputTxtBgColor = value; }
        }
        private Color inputTxtForeColor;
        public Color InputTxtForeColor
        {
            get { return inputTxtForeColor; }
            set { inputTxtForeColor = value; }
        }
        private System.Drawing.FontStyle inputTxtFontStyle;
        public System.Drawing.FontStyle InputTxtFontStyle
        {
            get { return inputTxtFontStyle; }
            set { inputTxtFontStyle = value; }
        }
        private int inputTxtFontSize;
        public int InputTxtFontSize
        {
            get { return inputTxtFontSize; }
            set { inputTxtFontSize = value; }
        }
        private string inputTxtFontFamily;
        public string InputTxtFontFamily
        {
            get { return inputTxtFontFamily; }
            set { inputTxtFontFamily = value; }
        }
        /// <summary>
        /// Like BtnFont, a separate stored value that starts as null.
        /// </summary>
        private Font inputTxtFont;
        public Font InputTxtFont
        {
            get { return inputTxtFont; }
            set { inputTxtFont = value; }
        }
        #endregion

        #region Info text style
        private Color infoTxtBgColor;
        public Color InfoTxtBgColor
        {
            get { return infoTxtBgColor; }
            set { infoTxtBgColor = value; }
        }
        private Color infoTxtForeColor;
        public Color InfoTxtForeColor
        {
            get { return infoTxtForeColor; }
            set { infoTxtForeColor = value; }
        }
        private System.Drawing.FontStyle infoTxtFontStyle;
        public System.Drawing.FontStyle InfoTxtFontStyle
        {
            get { return infoTxtFontStyle; }
            set { infoTxtFontStyle = value; }
        }
        private int infoTxtFontSize;
        public int InfoTxtFontSize
        {
            get { return infoTxtFontSize; }
            set { infoTxtFontSize = value; }
        }
        private string infoTxtFontFamily;
        public string InfoTxtFontFamily
        {
            get { return infoTxtFontFamily; }
            set { infoTxtFontFamily = value; }
        }

        /// <summary>
        /// Each read constructs a new Font from InfoTxtFontFamily, InfoTxtFontSize and
        /// InfoTxtFontStyle, so with the defaults it is Tahoma 20 pt bold. A size of zero or less
        /// makes the Font constructor throw ArgumentException.
        /// </summary>
        public Font InfoTxtFont
        {
            get { return new Font(this.InfoTxtFontFamily, this.InfoTxtFontSize, this.InfoTxtFontStyle); }
            // Assigned values are discarded; change the family, size or style properties instead.
            set {}
        }
        #endregion

        #region control style
        //control background color
        private Color authControlBgColor;
        public Color AuthControlBgColor
        {
            get { return authControlBgColor; }
            set { authControlBgColor = value; }
        }
        #endregion
    }
}
