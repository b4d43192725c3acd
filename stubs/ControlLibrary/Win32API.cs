// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace ControlLibrary {
  public static class Win32API {
    private const int WM_SYSCOMMAND = 0x0112;
    private const int WM_NCRBUTTONUP = 0x00A5;
    private const int SC_MOUSEMENU = 0xF090;
    private const int SC_KEYMENU = 0xF100;
    private const int HTCAPTION = 2;

    [DllImport("user32.dll")]
    public static extern nint SendMessage(nint hWnd, int msg, nint wParam, nint lParam);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool DestroyCursor(IntPtr hCursor);

    /// <summary>
    /// Places the window as written by GetWindowPosition ("left,top,width,height"), size included.
    /// </summary>
    public static void SetWindowPosition(string pos, Window win) => SetWindowPosition(pos, win, true, true);

    /// <summary>
    /// Places the window as written by GetWindowPosition. An empty or unparsable string leaves it as it is.
    /// keepOnScreen: pulls the window inside the working area of the nearest monitor.
    /// restoreSize: also sets Width and Height; false keeps the window's own size.
    /// </summary>
    public static void SetWindowPosition(string pos, Window win, bool keepOnScreen, bool restoreSize) {
      double[] v = (pos ?? string.Empty).Split(',')
        .Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : double.NaN)
        .ToArray();
      if (v.Length != 4 || v.Any(d => !double.IsFinite(d)) || v[2] <= 0 || v[3] <= 0) return;
      double left = v[0], top = v[1], width = v[2], height = v[3];
      if (keepOnScreen) {
        DpiScale dpi = VisualTreeHelper.GetDpi(win);
        Rect area = Libs.GetWorkingArea(new System.Drawing.Rectangle((int)(left * dpi.DpiScaleX), (int)(top * dpi.DpiScaleY),
          (int)(width * dpi.DpiScaleX), (int)(height * dpi.DpiScaleY)));
        left = Math.Max(area.Left / dpi.DpiScaleX, Math.Min(left, area.Right / dpi.DpiScaleX - width));
        top = Math.Max(area.Top / dpi.DpiScaleY, Math.Min(top, area.Bottom / dpi.DpiScaleY - height));
      }
      win.WindowStartupLocation = WindowStartupLocation.Manual;
      win.Left = left;
      win.Top = top;
      if (restoreSize) {
        win.Width = width;
        win.Height = height;
      }
    }

    /// <summary>
    /// The window's normal (not minimized or maximized) place as "left,top,width,height", invariant culture.
    /// </summary>
    public static string GetWindowPosition(Window win) => GetWindowPosition(win, string.Empty);

    /// <summary>
    /// As GetWindowPosition(win), but returns fallback when the window has no place to report (never shown).
    /// </summary>
    public static string GetWindowPosition(Window win, string fallback) {
      Rect r = win.RestoreBounds;
      if (r.IsEmpty) r = new Rect(win.Left, win.Top, win.ActualWidth, win.ActualHeight);
      double[] v = { r.Left, r.Top, r.Width, r.Height };
      if (v.Any(d => !double.IsFinite(d)) || r.Width <= 0 || r.Height <= 0) return fallback;
      return string.Join(",", v.Select(d => d.ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// For a WndProc hook: runs action instead of the default system menu (Alt key menu, a click on the
    /// window icon, or a right click on the title bar) and sets handled. Does nothing when action is null.
    /// </summary>
    public static void SystemMenu(Action? action, int msg, nint wParam, ref bool handled) {
      if (action == null) return;
      int command = (int)wParam & 0xFFF0;
      if ((msg == WM_SYSCOMMAND && (command == SC_KEYMENU || command == SC_MOUSEMENU)) ||
          (msg == WM_NCRBUTTONUP && (int)wParam == HTCAPTION)) {
        action();
        handled = true;
      }
    }
  }
}
