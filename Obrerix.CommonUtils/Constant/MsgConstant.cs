/*
 * Nests two enums: language slots 1 to 5, which MsgTemplate.ResetLanguage turns into setting keys,
 * and message categories that pick a dialog's icon and buttons.
 */
namespace Obrerix.CommonUtils.Constant
{
    public class MsgConstant
    {
        public MsgConstant() {}

        public enum eLanguageCulture
        {
            Language1 = 1,
            Language2 = 2,
            Language3 = 3,
            Language4 = 4,
            Language5 = 5,
        }

        public enum eMsgType
        {
            Error = 1,
            Warning = 2,
            Info = 3,
            Decision = 4,
        }
    }
}
