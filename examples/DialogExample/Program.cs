/*
 * Builds a small window in code with two buttons and a result label. Each button's click handler
 * calls a CommonUtils dialog and writes what came back into the label. The handlers share only
 * lblResult. The AuthControl is created once in the constructor, so its OnAuthorise handler stays
 * attached for every click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obrerix.CommonUtils;
using Obrerix.CommonUtils.Constant;

namespace DialogExample
{
    /// <summary>
    /// A window whose buttons open the message dialog and the authorisation panel (code 1234) and
    /// show what came back.
    /// </summary>
    class Program : Form
    {
        private readonly Label lblResult = new Label { Location = new Point(10, 90), Size = new Size(360, 40) };

        private Program()
        {
            Text = "CommonUtils example";
            ClientSize = new Size(380, 140);
            Button btnMessage = new Button { Name = "btnMessage", Text = "Message", Location = new Point(10, 10), Size = new Size(170, 60) };
            Button btnAuth = new Button { Name = "btnAuth", Text = "Authorise", Location = new Point(200, 10), Size = new Size(170, 60) };
            btnMessage.Click += (s, e) =>
            {
                MsgClass msg = new MsgClass { ButtonOKText = "Yes", ButtonCancelText = "No", ButtonShowDetailText = "Show details", ButtonHideDetailText = "Hide details" };
                DialogResult result = msg.ShowMessageDialog(MsgConstant.eMsgType.Decision, "Save the changes?", "Decision", "Details of the decision");
                lblResult.Text = "Message: " + result + ", UserMessageSelection " + msg.UserMessageSelection();
            };
            AuthControl auth = new AuthControl();
            // Returns "Manager" for the input "1234" and null for any other input, whatever
            // privilegeType and optionBit are.
            auth.OnAuthorise += (input, privilegeType, optionBit) => input == "1234" ? "Manager" : null;
            // A null result from ShowAuthControlPanel is shown as "(cancelled)".
            btnAuth.Click += (s, e) => lblResult.Text = "Authorised by: " + (auth.ShowAuthControlPanel("Void item", 1, 0, false) ?? "(cancelled)");
            Controls.Add(btnMessage);
            Controls.Add(btnAuth);
            Controls.Add(lblResult);
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new Program());
        }
    }
}
