/*
 * Drives the authorisation keypad and the message dialogs end to end. Each test arms WhenShown
 * before calling a blocking Show method. A WinForms timer ticking on the same thread then finds
 * the modal form, presses its buttons or reads its controls, and closes it. Only after that does
 * the Show call return, and the captured values are asserted. Controls are reached by their
 * designer names through Find, while a library method and the form's protected OnKeyPress are
 * reached by reflection.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Obrerix.CommonUtils;
using Obrerix.CommonUtils.Constant;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The dialogs are modal: a timer on the test's thread acts on the dialog once it shows.
    /// </summary>
    public class DialogTests
    {
        /// <summary>
        /// Must be called before the blocking Show call. A System.Windows.Forms.Timer ticks through
        /// the message loop that the modal dialog runs, so the callback runs on the UI thread while
        /// ShowDialog is waiting. A tick that finds no visible modal form yet simply returns. The
        /// timer is stopped before act runs, so a slow action or a nested dialog cannot trigger it
        /// a second time.
        /// </summary>
        private static void WhenShown(Action<Form> act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // LastOrDefault takes the most recently opened visible modal form, which is the
                // dialog just shown.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        /// <summary>
        /// Searches the whole control tree, because the buttons sit inside containers. A misspelt
        /// name throws IndexOutOfRangeException on the empty array rather than returning null.
        /// </summary>
        private static Control Find(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// PerformClick raises Click synchronously, so each press is handled, in the order given,
        /// before the next one. This is what lets the tests read control state between presses. A
        /// control that is not a Button throws InvalidCastException.
        /// </summary>
        private static void Press(Form form, params string[] names)
        {
            foreach (string name in names) ((Button)Find(form, name)).PerformClick();
        }

        /// <summary>
        /// Serves as the OnAuthorise handler and accepts only "123", echoing the privilege type and
        /// option bit it was given. For example, ShowAuthControlPanel("Void", 2, 5, false) with 123
        /// entered yields "ok:2:5". Returning null is the rejection that makes the panel ask again.
        /// </summary>
        private static object Accept(string input, int privilegeType, int optionBit)
        {
            return input == "123" ? "ok:" + privilegeType + ":" + optionBit : null;
        }

        [Fact]
        public void AuthPanel_NumpadCodeReturnsTheHandlersAnswer_WrongCodeAsksAgain()
        {
            AuthControl auth = new AuthControl();
            auth.OnAuthorise += Accept;
            string afterWrong = null, inputAfterWrong = null, afterBackSpace = null;
            WhenShown(form =>
            {
                // With a wrong code, 9 then Enter makes the handler return null, so the panel
                // shows IncorrectAuthCodeMsg and empties the input instead of closing.
                Press(form, "btnNum9", "btnEnter");
                afterWrong = Find(form, "lblInfo").Text;
                inputAfterWrong = Find(form, "txtInput").Text;
                // Backspace removes only the last digit: 1, 2, 4 then backspace leaves "12", and 3
                // plus Enter submits "123" to Accept.
                Press(form, "btnNum1", "btnNum2", "btnNum4", "btnBackSpace");
                afterBackSpace = Find(form, "txtInput").Text;
                Press(form, "btnNum3", "btnEnter");
            });
            // ShowAuthControlPanel blocks until the dialog closes and returns the handler's string
            // for the accepted code, so the captured values are checked only after it returns.
            Assert.Equal("ok:2:5", auth.ShowAuthControlPanel("Void", 2, 5, false));
            Assert.Equal(CmnAuthConstant.IncorrectAuthCodeMsg, afterWrong);
            Assert.Equal("", inputAfterWrong);
            Assert.Equal("12", afterBackSpace);
        }

        [Fact]
        public void AuthPanel_CancelReturnsNull_AndCardKeystrokesSubmit()
        {
            AuthControl auth = new AuthControl();
            auth.OnAuthorise += Accept;
            string info = null;
            WhenShown(form =>
            {
                info = Find(form, "lblInfo").Text;
                // Cancel after a typed digit still closes the panel, which then returns null.
                Press(form, "btnNum1", "btnCancel");
            });
            Assert.Null(auth.ShowAuthControlPanel("Refund", 1, 0, true));
            // With the last argument true, the info label reads SwipeMsrMsg.
            Assert.Equal(CmnAuthConstant.SwipeMsrMsg, info);

            WhenShown(form =>
            {
                // A card reader types the code; a pause longer than intAuthResetTime starts afresh.
                KeyPress(form, '9');
                // Sleeping past intAuthResetTime discards the lone 9, so "123" followed by a
                // carriage return submits 123 and not 9123.
                Thread.Sleep(CmnAuthConstant.intAuthResetTime + 100);
                foreach (char c in "123\r") KeyPress(form, c);
            });
            // The same AuthControl is reused for a second dialog, and this result comes from
            // keystrokes alone, with no button pressed.
            Assert.Equal("ok:1:0", auth.ShowAuthControlPanel("Refund", 1, 0, true));
        }

        [Fact]
        public void AuthPanel_RemovedHandlerIsNotAskedAgain()
        {
            AuthControl auth = new AuthControl();
            int removedCalls = 0;
            // Counts its calls and accepts any code, so the first dialog closes with "removed"
            // after a single press of 1 and Enter.
            AuthorizationHandler removed = (input, privilegeType, optionBit) => { removedCalls++; return "removed"; };
            auth.OnAuthorise += removed;
            WhenShown(form => Press(form, "btnNum1", "btnEnter"));
            Assert.Equal("removed", auth.ShowAuthControlPanel("Void", 0, 0, false));
            // The unsubscribe must take effect. The second dialog is answered by Accept, and
            // removedCalls staying at 1 shows the removed handler was not invoked again.
            auth.OnAuthorise -= removed;
            auth.OnAuthorise += Accept;
            WhenShown(form => Press(form, "btnNum1", "btnNum2", "btnNum3", "btnEnter"));
            Assert.Equal("ok:0:0", auth.ShowAuthControlPanel("Void", 0, 0, false));
            Assert.Equal(1, removedCalls);
        }

        [Fact]
        public void ResizeImage_LeavesASuppliedBitmapToTheCaller()
        {
            // CmnAuthControlLogic is reached by reflection, and ResizeImage is invoked on the
            // instance its static GetInstance returns.
            Type logic = typeof(AuthControl).Assembly.GetType("Obrerix.CommonUtils.CmnAuthControlLogic");
            Bitmap bitmap = new Bitmap(40, 20);
            // A 40x20 bitmap fitted into 10x10 with the final true comes back as 10x5, the aspect
            // ratio kept. The source still reporting width 40 afterwards shows it is left usable
            // for the caller.
            Image thumbnail = (Image)logic.GetMethod("ResizeImage").Invoke(logic.GetMethod("GetInstance").Invoke(null, null),
                new object[] { null, bitmap, 10, 10, true });
            Assert.Equal(new Size(10, 5), thumbnail.Size);
            Assert.Equal(40, bitmap.Width);
        }

        private static void KeyPress(Form form, char c)
        {
            // OnKeyPress is protected, so it is looked up with NonPublic|Instance, which also
            // finds it on a base class. Invoking it directly feeds the form characters without the
            // form needing focus.
            form.GetType().GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(form, new object[] { new KeyPressEventArgs(c) });
        }

        [Fact]
        public void AuthPanel_StyleOverloadAppliesColoursAndFonts()
        {
            AuthControl auth = new AuthControl();
            CmnAuthControlStyle style = new CmnAuthControlStyle
            {
                AuthControlBgColor = Color.Navy,
                BtnBgColor = Color.Yellow,
                BtnForeColor = Color.Red,
                BtnFont = new Font("Arial", 20F),
                InputTxtBgColor = Color.Black,
                InputTxtForeColor = Color.White,
                InputTxtFont = new Font("Arial", 18F),
                InfoTxtForeColor = Color.Green,
                InfoTxtFont = new Font("Arial", 9F),
            };
            // These start at values the style never uses, so a capture that never happened fails
            // its assertion instead of passing by chance.
            Color back = Color.Empty, button = Color.Empty, buttonFore = Color.Empty, input = Color.Empty, info = Color.Empty;
            float buttonSize = 0, inputSize = 0;
            WhenShown(form =>
            {
                back = form.BackColor;
                button = Find(form, "btnNum5").BackColor;
                buttonFore = Find(form, "btnNum5").ForeColor;
                // Font size is read from Enter and colours from a digit button, checking that the
                // button style reaches more than one button.
                buttonSize = Find(form, "btnEnter").Font.Size;
                input = Find(form, "txtInput").BackColor;
                inputSize = Find(form, "txtInput").Font.Size;
                info = Find(form, "lblInfo").ForeColor;
                Press(form, "btnCancel");
            });
            // The overload taking a CmnAuthControlStyle has applied it by the time the form is
            // visible, which is when the values are read. Cancel then makes it return null.
            Assert.Null(auth.ShowAuthControlPanel("Styled", 0, 0, false, style));
            Assert.Equal(Color.Navy, back);
            Assert.Equal(Color.Yellow, button);
            Assert.Equal(Color.Red, buttonFore);
            Assert.Equal(20F, buttonSize);
            Assert.Equal(Color.Black, input);
            Assert.Equal(18F, inputSize);
            Assert.Equal(Color.Green, info);
        }

        [Fact]
        public void MessageDialog_OneButtonKindsReturnOK()
        {
            MsgClass msg = new MsgClass();
            // Error, Warning and Info each offer a button named msgBtnOK, and pressing it makes
            // the dialog return DialogResult.OK.
            foreach (MsgConstant.eMsgType kind in new[] { MsgConstant.eMsgType.Error, MsgConstant.eMsgType.Warning, MsgConstant.eMsgType.Info })
            {
                // WhenShown is re-armed on each pass because its timer stops after acting once.
                WhenShown(form => Press(form, "msgBtnOK"));
                Assert.Equal(DialogResult.OK, msg.ShowMessageDialog(kind, "Saved", "Title"));
            }
        }

        [Fact]
        public void MessageDialog_DecisionSetsUserMessageSelection()
        {
            MsgClass msg = new MsgClass();
            // A Decision dialog returns No or Yes from its buttons, and UserMessageSelection on
            // the same MsgClass then reports that choice as false or true.
            WhenShown(form => Press(form, "msgBtnNo"));
            Assert.Equal(DialogResult.No, msg.ShowMessageDialog(MsgConstant.eMsgType.Decision, "Delete?", "Title"));
            Assert.False(msg.UserMessageSelection());
            WhenShown(form => Press(form, "msgBtnYes"));
            Assert.Equal(DialogResult.Yes, msg.ShowMessageDialog(MsgConstant.eMsgType.Decision, "Delete?", "Title"));
            Assert.True(msg.UserMessageSelection());
        }

        [Fact]
        public void MessageDialog_DetailsShownAndToggled()
        {
            MsgClass msg = new MsgClass();
            // The toggle button's captions come from these properties, so after one press the
            // button offers "Show".
            msg.ButtonShowDetailText = "Show";
            msg.ButtonHideDetailText = "Hide";
            bool shown = false, afterToggle = true, afterSecondToggle = false;
            string details = null, caption = null;
            WhenShown(form =>
            {
                // When a detail string is passed, txtDetailMsg starts visible with that text. Each
                // press of btnHideDetail flips its visibility, so a second press restores it.
                shown = Find(form, "txtDetailMsg").Visible;
                details = Find(form, "txtDetailMsg").Text;
                Press(form, "btnHideDetail");
                afterToggle = Find(form, "txtDetailMsg").Visible;
                caption = Find(form, "btnHideDetail").Text;
                Press(form, "btnHideDetail");
                afterSecondToggle = Find(form, "txtDetailMsg").Visible;
                Press(form, "msgBtnOK");
            });
            Assert.Equal(DialogResult.OK, msg.ShowMessageDialog(MsgConstant.eMsgType.Error, "Failed", "Title", "stack trace"));
            Assert.True(shown);
            Assert.Equal("stack trace", details);
            Assert.False(afterToggle);
            Assert.Equal("Show", caption);
            Assert.True(afterSecondToggle);
        }

        [Fact]
        public void ResetLanguage_SetsTheUICultureOfThatLanguage()
        {
            // The UI culture is per-thread state, so it is saved and restored in finally to keep
            // later tests on this thread unaffected.
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Language2 maps to the zh-CN culture.
                MsgTemplate.ResetLanguage(MsgConstant.eLanguageCulture.Language2);
                Assert.Equal("zh-CN", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
