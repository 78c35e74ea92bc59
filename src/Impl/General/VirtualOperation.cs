/*
 * Synthesizes a left mouse click by passing WPF's mouse position to the user32 mouse_event API.
 */
using System.Runtime.InteropServices;


namespace ArcTraxEditor.Impl.General
{
	static class VirtualOperation
	{
		[DllImport("user32.dll")]
		public static extern void mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo);

		public const int MOUSEEVENTF_LEFTDOWN = 0x0002;
		public const int MOUSEEVENTF_LEFTUP = 0x0004;

        public static void GenerateVirtualClick()
        {
            var pos = System.Windows.Input.Mouse.GetPosition(null);
            int x = (int)pos.X;
            int y = (int)pos.Y;
            // The button-down event must come before the button-up event for the pair to register
            // as a single click.
            mouse_event(MOUSEEVENTF_LEFTDOWN, x, y, 0, 0);
            mouse_event(MOUSEEVENTF_LEFTUP, x, y, 0, 0);
        }
	}
}
