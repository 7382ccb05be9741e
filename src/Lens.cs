/*
 * A topmost form with no taskbar button and no control box, which reports where its client area
 * starts on screen and switches between a sizable window and a borderless maximized one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ColorDemagnifier
{
    /// <summary>
    /// An empty designer category keeps the forms designer from opening this class as a design
    /// surface.
    /// </summary>
    [DesignerCategoryAttribute("")]
    internal class Lens : Form
    {
        public Lens()
        {
            Name = "Lens";
            Text = "";

            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
        }

        /// <summary>
        /// Screen position of the client area's top-left corner, which lies inside any title bar
        /// and border.
        /// </summary>
        public Point ClientLocationInScreen {
            get {
                return this.PointToScreen(Point.Empty);
            }
        }

        public void SetFullScreen(bool enable)
        {
            if (enable) {
                // The form is restored first because assigning Maximized to a form that is already
                // maximized does nothing, and the borderless form would then keep its old bounds.
                if (WindowState == FormWindowState.Maximized) {
                    WindowState = FormWindowState.Normal;
                }
                FormBorderStyle = FormBorderStyle.None;
                WindowState = FormWindowState.Maximized;
            } else {
                FormBorderStyle = FormBorderStyle.Sizable;
                WindowState = FormWindowState.Normal;
            }
        }

        public void GoTopmostWithoutFocus()
        {
            // NOMOVE and NOSIZE make the zero coordinates below ignored, and NOACTIVATE lifts the
            // form into the topmost band without taking focus.
            NativeMethods.SWPFlags f =
                NativeMethods.SWPFlags.SWP_NOMOVE |
                NativeMethods.SWPFlags.SWP_NOSIZE |
                NativeMethods.SWPFlags.SWP_NOSENDCHANGING |
                NativeMethods.SWPFlags.SWP_NOACTIVATE;
            if (!NativeMethods.SetWindowPos(Handle,
                                            NativeMethods.HWND_TOPMOST,
                                            0, 0, 0, 0, f)) {
                throw new ApplicationException("SetWindowPos() failed");
            }
        }
    }
}
