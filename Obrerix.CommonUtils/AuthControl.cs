using System;
using System.Runtime.CompilerServices;

namespace Obrerix.CommonUtils
{
    /// <summary>
    /// For Auth Control callback
    /// </summary>
    public delegate object AuthorizationHandler(string strInput,int privilegeType, int optionBit);
    /// <summary>
    /// Obrerix MMS auth control Controller Layer
    /// </summary>
    public class AuthControl
    {
        /// <summary>
        /// Shared instance, assigned only by NewInstance.
        /// </summary>
        public static AuthControl Instance;
        private FrmCmnAuthControl objAuthCtl = null;

        /// <summary>
        /// Constructor for Obrerix MMS auth control Controller Layer.
        /// </summary>
        public AuthControl()
        {
            // One form is created per controller and reused for every prompt.
            objAuthCtl = new FrmCmnAuthControl();
        }

        public static void NewInstance()
        {
            if (Instance == null)
            {
                Instance = new AuthControl();
            }
        }


        /// <summary>
        /// Handlers wait here until a panel is shown, then move onto the form; removing one takes
        /// it from both.
        /// </summary>
        private AuthorizationHandler authorizationHandler;
        public event AuthorizationHandler OnAuthorise
        {
            // Synchronized so concurrent subscribe and unsubscribe do not lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { authorizationHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { authorizationHandler -= value; objAuthCtl.OnAuthorise -= value; }
        }


        /// <summary>Show the AuthControl panel for authentication</summary>
        /// <param name="caption">title of the authentication panel</param>
        /// <param name="privilegeType">privilege type for this authentication</param>
        /// <param name="optionBit">option bit mask for special authentication</param>
        /// <param name="blnIsMsr">config whether allow MSR card swiping as authentication</param>
        public object ShowAuthControlPanel(string caption, int privilegeType, int optionBit, bool blnIsMsr)
        {
            // Pending handlers are attached to the form and then cleared here, so each
            // subscription is handed over once and stays on the form for later prompts.
            // Subscribing the same handler again adds it to the form a second time.
            if (authorizationHandler != null)
            {
                objAuthCtl.OnAuthorise += this.authorizationHandler;
                authorizationHandler = null;
            }

            try
            {
                // Returns whatever the form's prompt returns; null is passed through.
                Object objReturn = objAuthCtl.ShowAuthPanel(caption, privilegeType, optionBit, blnIsMsr);
                if (objReturn != null)
                    return objReturn;
                else
                    return null;
            }
            catch (Exception)
            {
                // Rethrow keeps the original stack trace.
                throw;
            }
        }



        /// <summary>Show the AuthControl panel for authentication</summary>
        /// <param name="caption">title of the authentication panel</param>
        /// <param name="privilegeType">privilege type for this authentication</param>
        /// <param name="optionBit">option bit mask for special authentication</param>
        /// <param name="blnIsMsr">config whether allow MSR card swiping as authentication</param>
        /// <param name="objAuthStyle">to show differently according to obj</param>
        public object ShowAuthControlPanel(string caption, int privilegeType, int optionBit, bool blnIsMsr, CmnAuthControlStyle objAuthStyle)
        {
            if (authorizationHandler != null)
            {
                objAuthCtl.OnAuthorise += this.authorizationHandler;
                authorizationHandler = null;
            }

            try
            {
                // The style is applied and loaded before the panel is shown and stays on the
                // reused form for later calls.
                objAuthCtl.AuthControlStyle = objAuthStyle;
                objAuthCtl.loadStyle();
                Object objReturn = objAuthCtl.ShowAuthPanel(caption, privilegeType, optionBit, blnIsMsr);
                if (objReturn != null)
                    return objReturn;
                else
                    return null;
            }
            catch (Exception)
            {
                throw;
            }
        }


    }
}
