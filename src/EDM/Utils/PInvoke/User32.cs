/*
 * Declares user32 and gdi32 functions, structs and ShowWindow constants for menus, device
 * contexts, clipboard formats, icons, messages and finding or activating windows.
 * DisableCloseButton is the only method with a body. It removes the last two entries of a window's
 * system menu and redraws the menu bar. The remaining members are plain declarations whose handle
 * rules are set by Windows, such as releasing DCs and destroying icons.
 */
using System;
using System.Runtime.InteropServices;

namespace EDM.Utils.PInvoke
{
    public static class User32
    {
        #region Delete close button of window
        private const int MF_BYPOSITION = 0x400;
        private const int MF_REMOVE = 0x1000;
        private const int MF_DISABLED = 0x00000002;

        /// <summary>
        /// Removes the last item first, so the second index still points at the entry that preceded
        /// it. For a 7-item menu, positions 6 and then 5 are removed.
        /// </summary>
        public static void DisableCloseButton(Int32 hWnd)
        {
            // Passing false returns the window's own menu for changing, not a reset copy.
            IntPtr hMenu = GetSystemMenu(hWnd, false);
            IntPtr menuItemCount = GetMenuItemCount(hMenu.ToInt32());
            RemoveMenu(hMenu.ToInt32(), (menuItemCount.ToInt32())-1, MF_BYPOSITION | MF_DISABLED);
            RemoveMenu(hMenu.ToInt32(), (menuItemCount.ToInt32())-2, MF_BYPOSITION | MF_DISABLED);
            // Needed so the title bar shows the changed menu.
            DrawMenuBar(hWnd);
        }

        [DllImport("user32.Dll")]
        public static extern IntPtr RemoveMenu(int hMenu, int nPosition, int wFlags);    
        [DllImport("User32.Dll")]
        public static extern IntPtr GetSystemMenu(int hWnd, bool bRevert);
        [DllImport("User32.Dll")]
        public static extern IntPtr GetMenuItemCount(int hMenu);
        [DllImport("User32.Dll")]
        public static extern IntPtr DrawMenuBar(int hwnd);
        #endregion

        /// <summary>
        /// Sequential layout of four ints in the order left, top, right, bottom, matching the Win32
        /// RECT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left, top, right, bottom;
        }
        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();
        /// <summary>
        /// A DC from GetWindowDC must be released with ReleaseDC for the same window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);
        /// <summary>
        /// Passing 0 unlocks the window that is currently locked.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int LockWindowUpdate(int hwndLock);

        // window actions
        public const int WS_SHOWNORMAL = 1;
        /// <summary>
        /// nCmdShow values for ShowWindow and ShowWindowAsync. Several are aliases: SW_NORMAL
        /// equals SW_SHOWNORMAL, SW_MAXIMIZE equals SW_SHOWMAXIMIZED, and SW_MAX equals
        /// SW_FORCEMINIMIZE.
        /// </summary>
        public const int SW_HIDE = 0;
        public const int SW_SHOWNORMAL = 1;
        public const int SW_NORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_SHOWMAXIMIZED = 3;
        public const int SW_MAXIMIZE = 3;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SW_SHOW = 5;
        public const int SW_MINIMIZE = 6;
        public const int SW_SHOWMINNOACTIVE = 7;
        public const int SW_SHOWNA = 8;
        public const int SW_RESTORE = 9;
        public const int SW_SHOWDEFAULT = 10;
        public const int SW_MAX = 11;
        public const int SW_FORCEMINIMIZE = 11;

        /// <summary>
        /// SetLastError allows Marshal.GetLastWin32Error after a 0 result. The same name yields the
        /// same format id in every process.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern Int32 RegisterClipboardFormat(string lpszFormat);

        /// <summary>
        /// Input for CreateIconIndirect. fIcon false makes a cursor that uses the hotspot. The
        /// bitmaps are not owned by the icon, so the caller deletes them with DeleteObject and the
        /// icon with DestroyIcon.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ICONINFO
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }
        [DllImport("user32.dll")]
        public static extern IntPtr CreateIconIndirect(ref ICONINFO piconinfo);
        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr handle);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// PostMessage queues the message and returns at once. SendMessage waits until the message
        /// has been processed.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int PostMessage(IntPtr hWnd, uint nMsg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        public static extern int PostMessage(IntPtr hWnd, int nMsg, int wParam, int lParam);

        [DllImport("User32.Dll")]
        public static extern int SendMessage(IntPtr hwnd, int msg, IntPtr wp, IntPtr lp);
        /// <summary>
        /// This overload marshals lParam as a pointer to a string.
        /// </summary>
        [DllImport("User32.Dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, String lParam);

        /// <summary>
        /// Posts the show command without waiting for the window's thread to handle it.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(System.IntPtr hWnd);
        [DllImport("User32.dll")]
        public static extern IntPtr FindWindow(String lpClassName, string lpWindowName);
        [DllImport("User32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr handle);

        /// <summary>
        /// Searches the children of hwndParent that come after hwndChildAfter. A zero parent
        /// searches top-level windows.
        /// </summary>
        [DllImport("User32.Dll")]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
    }
}
