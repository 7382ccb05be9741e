/*
 * Runs MainForm's message loop on an STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace ColorDemagnifier
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
