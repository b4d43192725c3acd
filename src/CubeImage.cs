using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ControlLibrary;
using Settings = Cubicpuzzle.Properties.Settings;
using Res = Cubicpuzzle.Properties.Resources;

namespace Cubicpuzzle {
  /// <summary>
  /// The look of the cube: colours, names, pictures and brushes. One look serves every Cube.
  /// </summary>
  public partial class Cube {
    public const string PackApp = "pack://application:,,,/Resources/";

    public static readonly Color[] ColorCode_Org = { Colors.White, Colors.DarkBlue, Colors.Red, Colors.Green, Colors.Orange, Colors.Yellow };
    public static readonly string[] FaceName_Org = { Res.T_White, Res.T_Blue, Res.T_Red, Res.T_Green, Res.T_Orange, Res.T_Yellow };

    public static Color[] ColorCode => Settings.Default.ColorCode;
    public static string[] FaceName => Settings.Default.FaceName;
    public static int[] CustomImage => Settings.Default.CustomImage;
    public static int PatternNo { get => Settings.Default.PatternNo; set => Settings.Default.PatternNo = value; }

    /// <summary>
    /// 0..21 are the built-in patterns; 22..27 each side's own picture.
    /// </summary>
    public static List<ImageData> ImageFile { get; } = MakeImageFile();

    static List<ImageData> MakeImageFile() {
      string[] tips = { Res.T_Bajoran, Res.T_Borg, Res.T_Cardassian, Res.T_Ferengi, Res.T_Klingon, Res.T_Maquis, Res.T_Vulcan,
        Res.T_Engin, Res.T_Medical, Res.T_Operat, Res.T_Sciences, Res.T_Security, Res.T_Planets, Res.T_Flower1, Res.T_Flower2,
        Res.T_Flower3, Res.T_Flower4, Res.T_Flower5, Res.T_Flower6, Res.T_Cubic1, Res.T_Block1, Res.T_Mark };
      string[] files = { "Bajoran", "Borg", "Cardassian", "Ferengi", "Klingon", "Maquis", "Vulcan", "Engin", "Medical", "Operat",
        "Sciences", "Security", "Planets", "Flower1", "Flower2", "Flower3", "Flower4", "Flower5", "Flower6", "Cubic1", "Block1", "Mark" };
      var list = files.Select((file, i) => new ImageData($"{PackApp}{file}.png", Colors.Transparent, tips[i])).ToList();
      list.AddRange(Settings.Default.vImageList.Take(6).Select(data => new ImageData(data)));
      return list;
    }

    const int MarkPattern = 21;
    public const int AddTile = 99;

    static Brush[][]? _faceBrush;
    static Brush[]? _markBrush;

    /// <summary>
    /// Each side's brush turned 0, 90, 180 and 270 degrees clockwise: [angle][side].
    /// </summary>
    public static Brush[][] FaceBrush { get { if (_faceBrush == null) UpdateTable(); return _faceBrush!; } }

    /// <summary>
    /// The mark on side 0's centre, turned like FaceBrush.
    /// </summary>
    public static Brush[] MarkBrush { get { if (_markBrush == null) UpdateTable(); return _markBrush!; } }

    public static void UpdateTable() {
      _faceBrush = new Brush[4][];
      _markBrush = new Brush[4];
      Brush mark = MakeImageBrush(MarkPattern, ColorCode[0], ImageFile[MarkPattern]);
      for (int angle = 0; angle < 4; angle++) {
        _faceBrush[angle] = Enumerable.Range(0, 6).Select(side => Turn(FaceBlock(ColorCode[side], side), angle)).ToArray();
        _markBrush[angle] = Turn(mark, angle);
      }
    }

    static Brush Turn(Brush brush, int angle) {
      var turned = brush.Clone();
      turned.RelativeTransform = new RotateTransform(90 * angle, 0.5, 0.5);
      return turned;
    }

    public static int GetImageNo(int side) => CustomImage[side];

    public static Brush FaceBlock(Color color, int side) => MakeImageBrush(GetImageNo(side), color, ImageFile[22 + side]);

    public static void UpdateMyImage(int side, ImageData data) => ImageFile[22 + side].Copy(data);

    /// <summary>
    /// The colour alone for a negative no, pattern no over the colour for 0..21, the add tile's plus sign
    /// for 99, and the picture file data.Name over the colour for 22 and up.
    /// </summary>
    public static Brush MakeImageBrush(int no, Color color, ImageData data) {
      if (no < 0) return new SolidColorBrush(color);
      var group = new DrawingGroup();
      var square = new RectangleGeometry(new Rect(0, 0, 1, 1));
      group.Children.Add(new GeometryDrawing(new SolidColorBrush(color), null, square));
      if (AddTile == no) {
        var plus = Geometry.Parse("M0.4,0.15 H0.6 V0.4 H0.85 V0.6 H0.6 V0.85 H0.4 V0.6 H0.15 V0.4 H0.4 Z");
        group.Children.Add(new GeometryDrawing(new SolidColorBrush(ColorCheck.chooseTextColor(color)), null, plus));
      } else {
        ImageSource? picture = no < 22 ? new BitmapImage(new Uri(ImageFile[no].Name)) : LoadPicture(data);
        if (picture == null) return new SolidColorBrush(color);
        group.Children.Add(new ImageDrawing(picture, new Rect(0, 0, 1, 1)));
      }
      // The square keeps the brush's bounds at 0..1 even where the picture is transparent at its edge.
      group.ClipGeometry = square;
      return new DrawingBrush(group);
    }

    /// <summary>
    /// The picture file with every pixel of the mask's colour made transparent; null where it can't be read.
    /// </summary>
    static BitmapSource? LoadPicture(ImageData data) {
      if (!File.Exists(data.Name)) return null;
      try {
        var image = new BitmapImage();
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.UriSource = new Uri(Path.GetFullPath(data.Name));
        image.EndInit();
        if (Colors.Transparent == data.Mask) return image;

        var source = new FormatConvertedBitmap(image, PixelFormats.Bgra32, null, 0);
        int stride = source.PixelWidth * 4;
        var pixels = new byte[stride * source.PixelHeight];
        source.CopyPixels(pixels, stride, 0);
        for (int i = 0; i < pixels.Length; i += 4)
          if (pixels[i] == data.Mask.B && pixels[i + 1] == data.Mask.G && pixels[i + 2] == data.Mask.R) pixels[i + 3] = 0;
        return BitmapSource.Create(source.PixelWidth, source.PixelHeight, image.DpiX, image.DpiY, PixelFormats.Bgra32, null, pixels, stride);
      } catch (Exception) {
        return null;
      }
    }
  }
}
