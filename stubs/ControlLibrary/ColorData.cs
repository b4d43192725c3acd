// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System.Windows.Media;

namespace ControlLibrary {
  /// <summary>
  /// A colour with its display name, as listed in the colour combo boxes.
  /// </summary>
  public class ColorData {
    public ColorData(Color code, string name) {
      Code = code;
      Name = name;
    }

    public Color Code { get; }
    public string Name { get; }

    /// <summary>
    /// The colour written in the text ("#AARRGGBB", "#RRGGBB" or a colour name), or def when it does not parse.
    /// </summary>
    public static Color ConvertColor(string text, Color def) => Libs.CheckValue(text, def);

    // A combo box without a template shows this; colours added without a name show their code.
    public override string ToString() => string.IsNullOrEmpty(Name) ? Code.ToString() : Name;
  }
}
