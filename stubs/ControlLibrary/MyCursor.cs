// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System;
using System.Runtime.InteropServices;

namespace ControlLibrary {
  /// <summary>
  /// Copies of system cursors, and swapping the system's normal arrow cursor.
  /// </summary>
  public static class MyCursor {
    private const int IDC_ARROW = 32512;
    private const int IDC_CROSS = 32515;
    private const uint OCR_NORMAL = 32512;

    [DllImport("user32.dll")]
    private static extern IntPtr LoadCursor(IntPtr hInstance, IntPtr lpCursorName);

    [DllImport("user32.dll")]
    private static extern IntPtr CopyIcon(IntPtr hIcon);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetSystemCursor(IntPtr hcur, uint id);

    /// <summary>
    /// A new copy of the cross cursor, used while picking a colour.
    /// </summary>
    public static IntPtr DropperCursor() => CopyIcon(LoadCursor(IntPtr.Zero, IDC_CROSS));

    /// <summary>
    /// A new copy of the arrow cursor, to put back afterwards.
    /// </summary>
    public static IntPtr NormalCursor() => CopyIcon(LoadCursor(IntPtr.Zero, IDC_ARROW));

    /// <summary>
    /// Makes cursor the system's normal cursor. The system takes over (and later destroys) the handle,
    /// so get a new copy before using it again.
    /// </summary>
    public static void SetNormalCursor(IntPtr cursor) => SetSystemCursor(cursor, OCR_NORMAL);
  }
}
