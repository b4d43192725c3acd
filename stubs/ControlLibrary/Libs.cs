// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ControlLibrary {
  public static class Libs {
    /// <summary>
    /// The working area (device pixels) of the monitor that holds most of r, or the nearest one.
    /// </summary>
    public static Rect GetWorkingArea(System.Drawing.Rectangle r) {
      System.Drawing.Rectangle area = System.Windows.Forms.Screen.FromRectangle(r).WorkingArea;
      return new Rect(area.X, area.Y, area.Width, area.Height);
    }

    /// <summary>
    /// The DPI scale of the WPF window with this handle; 1.0 when the handle is not a WPF window.
    /// </summary>
    public static DpiScale GetDpi(nint hwnd) {
      if (HwndSource.FromHwnd(hwnd)?.RootVisual is Visual root) return VisualTreeHelper.GetDpi(root);
      return new DpiScale(1, 1);
    }

    /// <summary>
    /// The nearest ancestor of type T, going up the visual tree and, where that ends, the logical tree.
    /// </summary>
    public static T? FindAncestor<T>(DependencyObject d) where T : DependencyObject {
      for (DependencyObject? p = Parent(d); p != null; p = Parent(p)) {
        if (p is T found) return found;
      }
      return null;
    }

    private static DependencyObject? Parent(DependencyObject d) {
      DependencyObject? parent = d is Visual || d is Visual3D ? VisualTreeHelper.GetParent(d) : null;
      return parent ?? LogicalTreeHelper.GetParent(d);
    }

    // CheckValue: the value written in text, or def when the text is empty or does not parse. Numbers are read in
    // the current culture, as string.Format writes them into the settings file.

    public static string CheckValue(string text, string def) => string.IsNullOrEmpty(text) ? def : text;

    public static int CheckValue(string text, int def)
      => int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out int value) ? value : def;

    public static double CheckValue(string text, double def)
      => double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double value) ? value : def;

    public static bool CheckValue(string text, bool def) => bool.TryParse(text, out bool value) ? value : def;

    public static Version CheckValue(string text, Version def) => Version.TryParse(text, out Version? value) ? value : def;

    public static Color CheckValue(string text, Color def) {
      if (string.IsNullOrWhiteSpace(text)) return def;
      try {
        return ColorConverter.ConvertFromString(text.Trim()) is Color color ? color : def;
      } catch (Exception) { // FormatException for a bad token; other kinds for odd forms such as ContextColor
        return def;
      }
    }
  }
}
