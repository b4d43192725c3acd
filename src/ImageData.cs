using System;
using System.Windows.Media;

namespace Cubicpuzzle {
  /// <summary>
  /// A face picture: a file path or pack URI, the colour made transparent and its tip.
  /// </summary>
  public class ImageData {
    public string Name { get; private set; } = string.Empty;
    public Color Mask { get; private set; } = Colors.Transparent;
    public string Tip { get; private set; } = string.Empty;

    public ImageData(string name, Color mask, string tip = "") { Set(name, mask, tip); }

    public ImageData(ImageData data) { Copy(data); }

    public void Set(string name, Color mask) { Set(name, mask, string.Empty); }

    public void Set(string name, Color mask, string tip) {
      Name = name;
      Mask = mask;
      Tip = tip;
    }

    public void Set(Color mask) { Mask = mask; }

    public void Copy(ImageData data) { Set(data.Name, data.Mask, data.Tip); }

    // Two pictures are the same when the file (ignoring case) and the mask agree; the tip is only shown.
    public override bool Equals(object? obj) =>
      obj is ImageData data && string.Equals(Name, data.Name, StringComparison.OrdinalIgnoreCase) && Mask == data.Mask;

    public override int GetHashCode() => HashCode.Combine(Name.ToLowerInvariant(), Mask);
  }
}
