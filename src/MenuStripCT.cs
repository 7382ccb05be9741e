using System;
using System.Windows.Forms;

namespace ColorDemagnifier
{
    /// <summary>
    /// A menu strip that acts on the first click even when its window is inactive ("click
    /// through"), instead of spending that click on activating the window.
    /// </summary>
    internal class MenuStripCT : MenuStrip
    {
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == NativeMethods.WM_MOUSEACTIVATE &&
                m.Result == (IntPtr)NativeMethods.MA_ACTIVATEANDEAT) {
                m.Result = (IntPtr)NativeMethods.MA_ACTIVATE;
            }
        }
    }
}
