/*
 * Turns on visual styles and runs the message loop on MainForm until that window closes.
 */
using System;
using System.Windows.Forms;

namespace TelbeNia
{
    /// <summary>
    /// Arranque da aplicacao.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
