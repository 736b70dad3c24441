using System.Windows.Forms;
using Obrerix.CommonUtils.Constant;


namespace Obrerix.CommonUtils
{
    /// <summary>
    /// Implements MsgTemplate
    /// This is the class to call MsgTemplate's CallGenericMsg to show the message to user.
    /// in this class, we have message template object and properties' set & get and constructor.
    /// </summary>
    public class MsgClass
    {
        /// <summary>
        /// Every property and dialog call forwards to this template, which the constructor always
        /// creates.
        /// </summary>
        private MsgTemplate msgTemplate;
        /// <summary>
        /// Shared instance, created only by NewInstance; it stays null until that is called.
        /// </summary>
        public static MsgClass Instance = null;
        /// <summary>
        /// set & get for the "OK" button text
        /// </summary>
        public string ButtonOKText
        {
            set
            {
                msgTemplate.ButtonOKText = value;
            }
            get
            {
                return msgTemplate.ButtonOKText;
            }
        }

        /// <summary>
        /// set & get for the "Cancel" button text
        /// </summary>
        public string ButtonCancelText
        {
            set
            {
                msgTemplate.ButtonCancelText = value;
            }
            get
            {
                return msgTemplate.ButtonCancelText;
            }
        }

        /// <summary>
        /// set & get for the "" button text, the text appear when the button's value = 2 then re clicked till latest change to value = 1
        /// </summary>
        public string ButtonHideDetailText
        {
            set
            {
                msgTemplate.ButtonHideDetailText = value;
            }
            get
            {
                return msgTemplate.ButtonHideDetailText;
            }
        }

        /// <summary>
        /// set & get for the "" button text, the text appear when the button's value = 1
        /// </summary>
        public string ButtonShowDetailText
        {
            set
            {
                msgTemplate.ButtonShowDetailText = value;
            }
            get
            {
                return msgTemplate.ButtonShowDetailText;
            }
        }

        /// <summary>
        /// initialize the class's object
        /// </summary>
        public MsgClass()
        {
            msgTemplate = new MsgTemplate();
        }
        public static void NewInstance()
        {
           // Creates the shared instance once; later calls keep the existing one.
           if(Instance == null)
            {
               Instance = new MsgClass();

            }


        }

        /// <summary>
        /// this method is called by any form, which want to see a message.
        /// </summary>
        /// <param name="MsgCat"></param>
        /// <param name="Msgmessage"></param>
        /// <param name="MsgTitle"></param>
        /// <returns></returns>
        public DialogResult ShowMessageDialog(MsgConstant.eMsgType MsgCat
            , string Msgmessage, string MsgTitle)
        {
            // The result is the template's dialog result, returned unchanged.
            return this.msgTemplate.CallGenericMsg(MsgCat, Msgmessage, MsgTitle);
        }

        /// <summary>
        /// this method is called by any form, which want to see a message.
        /// </summary>
        /// <param name="MsgCat"></param>
        /// <param name="Msgmessage"></param>
        /// <param name="MsgTitle"></param>
        /// <returns></returns>
        public DialogResult ShowMessageDialog(MsgConstant.eMsgType MsgCat
            , string Msgmessage, string MsgTitle, string MsgDetails)
        {
           
            // Same as the three-argument overload but passes extra detail text to the template.
            return this.msgTemplate.CallGenericMsg(MsgCat, Msgmessage, MsgTitle, MsgDetails);
        }


        /// <summary>
        /// return user's response base on shown message.
        /// </summary>
        /// <returns></returns>
        public bool UserMessageSelection()
        {
            // Reads a static field of the template, so it reflects the most recent dialog shown by
            // any instance.
            return MsgTemplate.mbUserSelection;
        }

    }
}
