/*
 * Hosts a Windows magnification control inside a form, so the form shows the screen area behind it
 * through a color matrix. The constructor starts the magnification runtime. Attach makes the form
 * layered, reads its client size and creates the child magnifier window at 1:1 scale.
 * UpdateSource, UpdateEffect, Resize and Invalidate then work on that child window, and
 * Uninitialize destroys it and shuts the runtime down. magWidth and magHeight hold the cached
 * client size, which is shared by Attach, Resize and UpdateSource, so the captured rectangle
 * matches the child window as long as Resize follows each size change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ColorDemagnifier
{
    internal class Magnifier
    {
        /// <summary>
        /// Child magnifier window; it stays IntPtr.Zero until Attach creates it, and Uninitialize
        /// checks for that before destroying it.
        /// </summary>
        private IntPtr magHandle;
        /// <summary>
        /// Client width and height from the last Attach or Resize; GetClientRect reports left and
        /// top as 0, so right and bottom are the size.
        /// </summary>
        private int magWidth;
        private int magHeight;

        /// <summary>
        /// Each instance starts the runtime once, to be matched by one Uninitialize call.
        /// </summary>
        public Magnifier()
        {
            if (!NativeMethods.MagInitialize()) {
                throw new ApplicationException("MagInitialize() failed");
            }
        }

        public void Uninitialize()
        {
            // The child window is destroyed before MagUninitialize runs; if Attach never ran,
            // there is no window to destroy.
            if (magHandle != IntPtr.Zero) {
                if (!NativeMethods.DestroyWindow(magHandle)) {
                    throw new ApplicationException("DestroyWindow() failed");
                }
            }
            if (!NativeMethods.MagUninitialize()) {
                throw new ApplicationException("MagUninitialize() failed");
            }
        }

        public void Attach(Form form)
        {
            {
                int style = NativeMethods.GetWindowLong(form.Handle,
                                                        NativeMethods.GWL_EXSTYLE);
                // Alpha 255 with LWA_ALPHA keeps the form fully opaque while giving it the layered
                // style that SetClickThroughMode later combines with WS_EX_TRANSPARENT.
                style |= (int)NativeMethods.ExWindowStyles.WS_EX_LAYERED;
                NativeMethods.SetWindowLong(form.Handle,
                                            NativeMethods.GWL_EXSTYLE, style);
                if (!NativeMethods.SetLayeredWindowAttributes(form.Handle,
                                        0/*crKey*/, 255/*bAlpha*/,
                                        NativeMethods.LWA_ALPHA)) {
                    throw new ApplicationException(
                                    "SetLayeredWindowAttributes() failed");
                }
            }

            // The size must be known before CreateWindowEx, so that the child fills the client
            // area from (0,0).
            updateClientSize(form);

            // A null module name yields the executable's own module handle, which owns the new
            // window.
            IntPtr hinst = NativeMethods.GetModuleHandle(null);
            if (hinst == IntPtr.Zero) {
                throw new ApplicationException("GetModuleHandle() failed");
            }
            this.magHandle =
                NativeMethods.CreateWindowEx(
                        0,
                        NativeMethods.WC_MAGNIFIER, "MagnifierWindow",
                        NativeMethods.WindowStyles.WS_CHILD |
                        NativeMethods.WindowStyles.WS_VISIBLE |
                        NativeMethods.WindowStyles.MS_CLIPAROUNDCURSOR,
                        0, 0, magWidth, magHeight,
                        form.Handle, IntPtr.Zero,
                        hinst,
                        IntPtr.Zero);
            if (magHandle == IntPtr.Zero) {
                throw new ApplicationException("CreateWindowEx() failed");
            }
            {
                // The identity matrix means magnification factor 1, so the control draws the
                // source rectangle pixel for pixel and only the color effect alters it.
                NativeMethods.MAGTRANSFORM matrix = new NativeMethods.MAGTRANSFORM
                {
                    v = new float[,] {
                        { 1.0f, 0.0f, 0.0f },
                        { 0.0f, 1.0f, 0.0f },
                        { 0.0f, 0.0f, 1.0f },
                    }
                };
                if (!NativeMethods.MagSetWindowTransform(magHandle, matrix.v)) {
                    throw new ApplicationException(
                                            "MagSetWindowTransform() failed");
                }
            }
        }

        public void UpdateSource(Point topleft)
        {
            // Example: topleft (100,50) with an 800x600 client gives the source
            // (100,50)-(900,650), the same size as the child window.
            NativeMethods.RECT r;
            r.left = topleft.X;
            r.top = topleft.Y;
            r.right = r.left + magWidth;
            r.bottom = r.top + magHeight;

            if (!NativeMethods.MagSetWindowSource(magHandle, r)) {
                throw new ApplicationException(
                                        "MagSetWindowSource() failed");
            }
            // A null rectangle invalidates the whole control without erasing, so it repaints from
            // the new source.
            if (!NativeMethods.InvalidateRect(magHandle, IntPtr.Zero, false)) {
                throw new ApplicationException("InvalidateRect() failed");
            }
        }

        public void UpdateEffect(NativeMethods.MAGCOLOREFFECT effect)
        {
            if (!NativeMethods.MagSetColorEffect(magHandle, effect.transform)) {
                throw new ApplicationException("MagSetColorEffect() failed");
            }
            if (!NativeMethods.InvalidateRect(magHandle, IntPtr.Zero, false)) {
                throw new ApplicationException("InvalidateRect() failed");
            }
        }

        public void Resize(Form form)
        {
            // The client size is recomputed first so the child moves to the new size; bRepaint
            // false means no repaint happens in this call.
            updateClientSize(form);
            if (!NativeMethods.MoveWindow(magHandle, 0, 0, magWidth, magHeight,
                                      false)) {
                throw new ApplicationException("MoveWindow() failed");
            }
        }

        public void Invalidate()
        {
            if (!NativeMethods.InvalidateRect(magHandle, IntPtr.Zero, false)) {
                throw new ApplicationException("InvalidateRect() failed");
            }
        }

        public void SetClickThroughMode(Form form, bool enable)
        {
            int style = NativeMethods.GetWindowLong(form.Handle,
                                                    NativeMethods.GWL_EXSTYLE);

            // Enabling sets both bits, since click-through needs layered plus transparent;
            // disabling clears only WS_EX_TRANSPARENT, so the layered style from Attach stays.
            if (enable) {
                style |= (int)(NativeMethods.ExWindowStyles.WS_EX_LAYERED |
                               NativeMethods.ExWindowStyles.WS_EX_TRANSPARENT);
            } else {
                style &= ~(int)(NativeMethods.ExWindowStyles.WS_EX_TRANSPARENT);
            }
            // SetWindowLong returns the previous style, and a zero result is taken as failure.
            style = NativeMethods.SetWindowLong(form.Handle,
                                                NativeMethods.GWL_EXSTYLE,
                                                style);
            if (style == 0) {
                throw new ApplicationException("SetWindowLong() failed");
            }
        }

        private void updateClientSize(Form form)
        {
            NativeMethods.RECT r;

            if (!NativeMethods.GetClientRect(form.Handle, out r)) {
                throw new ApplicationException("GetClientRect() failed");
            }

            this.magWidth = r.right;
            this.magHeight = r.bottom;
        }
    }
}
