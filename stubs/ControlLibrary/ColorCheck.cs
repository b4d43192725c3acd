// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System.Windows.Media;

namespace ControlLibrary {
  public static class ColorCheck {
    /// <summary>
    /// Black on a light colour, white on a dark one (by perceived luminance; alpha is ignored).
    /// </summary>
    public static Color chooseTextColor(Color color) {
      double luminance = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
      return luminance >= 128 ? Colors.Black : Colors.White;
    }
  }
}
