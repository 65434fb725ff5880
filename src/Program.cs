/*
 * Runs frmPublish as the program's main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace erp.Server
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmPublish());
        }
    }
}
