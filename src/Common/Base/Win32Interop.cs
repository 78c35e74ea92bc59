/*
 * Native imports for the multimedia timer's millisecond count and for marking a window area to be
 * repainted.
 */
using System;
using System.Runtime.InteropServices;

namespace ArcTraxEditor.Common.Base
{
    internal static class Win32Interop
    {
        [DllImport("winmm.dll")]
        public static extern uint timeGetTime();

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);
    }
}
