/*
 * Platform-invoke declarations and constants for the user32, kernel32 and magnification.dll calls
 * made by Lens and Magnifier. Every import sets SetLastError, so a Win32 error code can be read
 * after a failed call; the calls in this code only test the return value. The structs and enums
 * mirror native layouts and flag values. Matrix parameters are passed as float[,], so the native
 * function receives a pointer to the elements in row-major order.
 */
using System;
using System.Runtime.InteropServices;

namespace ColorDemagnifier
{
    internal class NativeMethods
    {
        /// <summary>
        /// Sent to an inactive window that is clicked; MA_ACTIVATE and MA_ACTIVATEANDEAT are
        /// replies that activate the window and then either pass the click on or discard it.
        /// </summary>
        public const int WM_MOUSEACTIVATE = 33;
        public const int MA_ACTIVATE = 1;
        public const int MA_ACTIVATEANDEAT = 2;


        /// <summary>
        /// When passed as hWndInsertAfter, -1 places a window above all non-topmost windows.
        /// </summary>
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        // Enumeration for the constants used for the dwFlags parameter
        // of the SetWindowPos function.
        [Flags]
        public enum SWPFlags : uint
        {
            SWP_NOSIZE        = 0x0001,
            SWP_NOMOVE        = 0x0002,
            SWP_NOACTIVATE    = 0x0010,
            SWP_NOSENDCHANGING = 0x0400,
        }

        // Used for GetWindowLong/SetWindowLong.
        public const int GWL_EXSTYLE = -20;

        /// <summary>
        /// Extended styles read and written through GWL_EXSTYLE; layered enables per-window alpha,
        /// and layered plus transparent lets mouse input fall through to the windows beneath.
        /// </summary>
        public enum ExWindowStyles
        {
            WS_EX_TRANSPARENT     = 0x00000020,
            WS_EX_LAYERED         = 0x00080000,
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr GetModuleHandle(String lpModuleName);


        // Used for CreateWindowEx.
        public enum WindowStyles
        {
            WS_CHILD              = 0x40000000,       // Child window.
            WS_VISIBLE            = 0x10000000,       // Default - Visible.
            MS_CLIPAROUNDCURSOR   = 0x00000002,       // Magnifier.
        }

        /// <summary>
        /// dwExStyle reuses ExWindowStyles, and Magnifier passes 0 for no extended style.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        public static extern IntPtr CreateWindowEx(
            ExWindowStyles dwExStyle,
            string lpClassName, string lpWindowName,
            WindowStyles dwStyle,
            int x, int y,
            int nWidth, int nHeight,
            IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance,
            IntPtr lpParam);

        [DllImport("User32.dll", SetLastError = true)]
        public static extern bool DestroyWindow(IntPtr hWnd);

        /// <summary>
        /// The rectangle is in client coordinates, so left and top are 0 and right and bottom give
        /// the width and height.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// The style is handled as a 32-bit int, and SetWindowLong returns the value it replaced.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);


        /// <summary>
        /// One overload takes a ref RECT to invalidate part of the client area; the other accepts
        /// IntPtr.Zero to invalidate all of it.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool InvalidateRect(
                                    IntPtr hWnd, ref RECT lpRect, bool bErase);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool InvalidateRect(IntPtr hWnd,
                                                 IntPtr lpRect,
                                                 bool bErase);

        [DllImport("User32.dll", SetLastError = true)]
        public static extern bool MoveWindow(
            IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        // Used for SetLayeredWindowAttributes.
        public const int LWA_ALPHA = 0x00000002;

        /// <summary>
        /// crKey matters only with LWA_COLORKEY; with LWA_ALPHA, bAlpha 0 is fully transparent and
        /// 255 fully opaque.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        public static extern bool SetLayeredWindowAttributes(
                IntPtr hWnd, uint crKey, byte bAlpha, uint dwFlag);


        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowLong(
                                    IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd,
                                               IntPtr hWndInsertAfter,
                                               int X, int Y, int cx, int cy,
                                               SWPFlags uFlag);

        // Used for Magnifier.
        public const string WC_MAGNIFIER = "Magnifier";

        /// <summary>
        /// A 5x5 color matrix applied to the pixel as the row vector (R, G, B, A, 1): row i gives
        /// the weight of input channel i for each output column, and the fifth row adds constant
        /// offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MAGCOLOREFFECT
        {
            [MarshalAs(UnmanagedType.ByValArray,
                       ArraySubType = UnmanagedType.R4,
                       SizeConst = 25)]
            public float[,] transform;
        }

        /// <summary>
        /// This has to succeed before any magnifier window is created, which is why Magnifier calls
        /// it in its constructor.
        /// </summary>
        [DllImport("magnification.dll", SetLastError = true)]
        public static extern bool MagInitialize();


        // The matrices go as float[,], a pointer to their row-major data, because Mono can't
        // marshal a struct whose float[,] field is a ByValArray.
        [DllImport("magnification.dll", SetLastError = true)]
        public static extern bool MagSetColorEffect(IntPtr hWnd, float[,] pEffect);

        /// <summary>
        /// Native RECT layout; right and bottom lie just past the last column and row.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Screen rectangle, in desktop coordinates, that the magnifier control captures and draws.
        /// </summary>
        [DllImport("magnification.dll", SetLastError = true)]
        public static extern bool MagSetWindowSource(
                                            IntPtr hWnd, RECT rect);

        /// <summary>
        /// A 3x3 transform whose diagonal holds the x and y scale, so the identity matrix shows the
        /// source at 1:1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MAGTRANSFORM
        {
            [MarshalAs(UnmanagedType.ByValArray,
                       ArraySubType = UnmanagedType.R4,
                       SizeConst = 9)]
            public float[,] v;
        }

        [DllImport("magnification.dll", SetLastError = true)]
        public static extern bool MagSetWindowTransform(
                                            IntPtr hWnd,
                                            float[,] pTransform);

        /// <summary>
        /// Releases the runtime started by MagInitialize.
        /// </summary>
        [DllImport("magnification.dll", SetLastError = true)]
        public static extern bool MagUninitialize();
    }
}
