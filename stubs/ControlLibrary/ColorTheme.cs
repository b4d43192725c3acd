// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace ControlLibrary {
  /// <summary>
  /// Makes a window's title bar follow the Windows light or dark app theme.
  /// </summary>
  public class ColorTheme {
    private const int WM_SETTINGCHANGE = 0x001A;
    private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

    private Window? _window;
    private bool _forceDark;
    private bool _followSystem = true;

    [DllImport("dwmapi.dll")]
    private static extern int DwmSetWindowAttribute(nint hwnd, int attribute, ref int value, int size);

    /// <summary>
    /// Applies the theme to the window's title bar and remembers the window for CheckTheme.
    /// A null window means the application's active window (the one just shown); if none is active, nothing is themed.
    /// forceDark: dark whatever Windows says. followSystem: dark when Windows' app theme is dark.
    /// applyTitleBar: false leaves the title bar as it is (e.g. a window without the standard frame).
    /// </summary>
    public void Setup(Window? window, bool forceDark, bool followSystem, bool applyTitleBar) {
      _window = window ?? Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
      _forceDark = forceDark;
      _followSystem = followSystem;
      if (applyTitleBar) Apply(_window);
    }

    /// <summary>
    /// For a WndProc hook: true on the theme-change message, after applying the new theme to the
    /// window (or, when window is null, to the one given to Setup).
    /// </summary>
    public bool CheckTheme(Window? window, int msg, nint lParam, bool applyTitleBar) {
      if (msg != WM_SETTINGCHANGE || lParam == 0 || Marshal.PtrToStringUni(lParam) != "ImmersiveColorSet") return false;
      if (applyTitleBar) Apply(window ?? _window);
      return true;
    }

    private bool IsDark() {
      if (_forceDark) return true;
      if (!_followSystem) return false;
      object? light = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", 1);
      return light is int value && value == 0;
    }

    private void Apply(Window? window) {
      if (window == null) return;
      try {
        nint hwnd = new WindowInteropHelper(window).Handle;
        if (hwnd == 0) return;
        int dark = IsDark() ? 1 : 0;
        DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE, ref dark, sizeof(int));
      } catch (Exception) { // not on Windows, or no DWM
      }
    }
  }
}
