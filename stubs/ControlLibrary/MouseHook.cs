// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System;
using System.Runtime.InteropServices;

namespace ControlLibrary {
  public class MouseHookedEventArgs : EventArgs {
    public MouseHookedEventArgs(nint message, System.Drawing.Point point) {
      Message = message;
      Point = point;
    }

    /// <summary>
    /// The mouse message, e.g. 0x200 WM_MOUSEMOVE or 0x201 WM_LBUTTONDOWN.
    /// </summary>
    public nint Message { get; }

    /// <summary>
    /// The cursor position in screen (device pixel) coordinates.
    /// </summary>
    public System.Drawing.Point Point { get; }

    /// <summary>
    /// Set true to swallow the event, so no other window gets it.
    /// </summary>
    public bool Cancel { get; set; }
  }

  public delegate void MouseHookedEventHandler(object sender, MouseHookedEventArgs e);

  /// <summary>
  /// A system-wide low-level mouse hook (WH_MOUSE_LL) that reports each mouse event to the handler
  /// until disposed. The handler runs on the thread that created the hook, which needs a message loop.
  /// </summary>
  public sealed class MouseHook : IDisposable {
    private const int WH_MOUSE_LL = 14;

    private delegate nint HookProc(int nCode, nint wParam, nint lParam);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern nint SetWindowsHookEx(int idHook, HookProc lpfn, nint hMod, uint dwThreadId);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool UnhookWindowsHookEx(nint hhk);

    [DllImport("user32.dll")]
    private static extern nint CallNextHookEx(nint hhk, int nCode, nint wParam, nint lParam);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern nint GetModuleHandle(string? lpModuleName);

    private readonly MouseHookedEventHandler _handler;
    private readonly HookProc _proc; // kept in a field so the GC does not collect the callback
    private nint _hook;

    public MouseHook(MouseHookedEventHandler handler) {
      _handler = handler;
      _proc = Callback;
      _hook = SetWindowsHookEx(WH_MOUSE_LL, _proc, GetModuleHandle(null), 0);
    }

    private nint Callback(int nCode, nint wParam, nint lParam) {
      if (nCode >= 0) {
        // MSLLHOOKSTRUCT starts with the POINT: two ints, x then y.
        var e = new MouseHookedEventArgs(wParam, new System.Drawing.Point(Marshal.ReadInt32(lParam), Marshal.ReadInt32(lParam, 4)));
        _handler(this, e);
        if (e.Cancel) return 1;
      }
      return CallNextHookEx(_hook, nCode, wParam, lParam);
    }

    public void Dispose() {
      if (_hook == 0) return;
      UnhookWindowsHookEx(_hook);
      _hook = 0;
    }
  }
}
