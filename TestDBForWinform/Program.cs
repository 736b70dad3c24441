/*
 * Runs the Windows Forms message loop with FrmTest as the main window.
 */
using System;
using System.Windows.Forms;

namespace TestDBForWinform
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FrmTest());
        }
    }
}
