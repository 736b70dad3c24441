namespace Obrerix.CommonUtils.Constant
{
    public class CmnAuthConstant
    {
        /// <summary>
        /// Button names the numpad handler matches against, so they must stay equal to the control
        /// names on the authorization form.
        /// </summary>
        public const string NumpadBackSpace = "btnBackSpace";
        public const string NumpadEnter = "btnEnter";
        public const string NumpadCancel = "btnCancel";

        public const string AuthCodeMsg = "Please input authorization code";
        public const string SwipeMsrMsg = "Please swipe card for authorization";
        public const string IncorrectAuthCodeMsg = "Invalid authorization code";

        public const int intMaxHeight = 40;
        public const int intNewWidth = 200;

        /// <summary>
        /// Time in milliseconds after which the typed code is cleared.
        /// </summary>
        public const int intAuthResetTime = 1000; //reset auth control text if time exceed this in milliseconds

        /// <summary>
        /// The enum for different buttons
        /// </summary>
        public enum ButtonType
        {
            Enter,
            Cancel
        }
    }
}
