/*
 * Runs an owned dialog that lets the user sample a screen color as the transparency mask of the
 * parent PopupColor's image. The constructor saves the parent's AfterImage as BeforImage and
 * installs a mouse hook. After Pick is pressed, hooked mouse moves sample the pixel under the
 * pointer and a left click applies that color to AfterImage; Reset applies Transparent instead.
 * Closing releases the cursors and the hook and, unless OK was pressed, restores BeforImage.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Interop;

using ControlLibrary;
using Color = System.Windows.Media.Color;
using WinFormColor = System.Drawing.Color;

namespace Cubicpuzzle {
  public partial class ImageMask : Window {
    private MouseHook _mouseHook;
    private IntPtr _droppeCursor;
    private IntPtr _normalCursor;
    private bool _Piking;
    private PopupColor _Parent;
    private IntPtr Handle => new WindowInteropHelper(this).Handle;
    private ColorTheme _Theme = new ColorTheme();

    public System.Windows.Media.Color Mask { get; private set; }

    private ImageData BeforImage;

    public ImageMask(PopupColor win) {
      InitializeComponent();
      Loaded += ImageMask_Loaded;
      this.Owner = _Parent = win;
      _droppeCursor = MyCursor.DropperCursor();
      _normalCursor = MyCursor.NormalCursor();
      MouseLeftButtonDown += (s, e) => { DragMove(); };
      BeforImage = new ImageData(_Parent.AfterImage);
      // OK without a pick keeps the picture's own mask.
      Mask = _Parent.AfterImage.Mask;
      face.Fill = Cube.MakeImageBrush(_Parent.ImageNo, Colors.Transparent, BeforImage);
      // Reset starts enabled only when the image already has a non-transparent mask.
      this.btnReset.IsEnabled = Colors.Transparent != _Parent.AfterImage.Mask;
      dropImg.Source = FindResource("Dropper1") as BitmapImage;
      pickBtn.ToolTip = Properties.Resources.T_PickStart;
      _mouseHook = new MouseHook(mouseHook_MouseHooked);
      Closing += (s, e) => {
        MyCursor.SetNormalCursor(_normalCursor);
        Win32API.DestroyCursor(_droppeCursor);
        _mouseHook.Dispose();
        // DialogResult is true only when OK set it, so closing any other way restores the saved
        // image in both the parent and its settings slot.
        if(true!=DialogResult) {
          _Parent.setDlg.MyImageData[_Parent.ButtonNo]= _Parent.AfterImage= BeforImage;
        }
      };
    }

    private void ImageMask_Loaded(object sender, RoutedEventArgs e) {
      _Theme.Setup(null, false, true, true);
      HwndSource.FromHwnd(Handle).AddHook(WndProc);
      System.Windows.DpiScale sub = VisualTreeHelper.GetDpi(this);
      System.Windows.DpiScale sup = VisualTreeHelper.GetDpi(Owner);
      // Positions are worked out in device pixels. At 150% for both windows, owner Left 500 gives
      // 750 px, and a window 300 wide (450 px) gives 300 px, so Left becomes 200.
      double wx= Owner.Left * sup.DpiScaleX;
      double wy= Owner.Top * sup.DpiScaleY;
      Rect rect = Libs.GetWorkingArea(new System.Drawing.Rectangle((int)wx,(int)wy, 10, 10));
      wx -= Width * sub.DpiScaleX;
      // A window that would cross the working area's left edge goes to the owner's right edge
      // instead, and a bottom overflow moves it up to end at the working area's bottom.
      if (wx < rect.Left) {
        wx = (Owner.Left + Owner.Width) * sup.DpiScaleX;
      }
      if( rect.Bottom < wy + Height * sub.DpiScaleY) {
        wy = rect.Bottom - Height * sub.DpiScaleY;
      }
      Left = wx / sub.DpiScaleX;
      Top = wy / sub.DpiScaleY;
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
      Win32API.SystemMenu(null, msg, wParam, ref handled);
      if (_Theme.CheckTheme(this, msg, lParam,true)) {
        handled = true;
      }
      // Zero is always returned, and handled is set when the theme check returns true.
      return IntPtr.Zero;
    }

    private void Pick_Click(object sender, RoutedEventArgs e) {
      _Piking = true;
      pickBtn.ToolTip = Properties.Resources.T_PickEnd;
      dropImg.Source = FindResource("Dropper2") as BitmapImage;
      MyCursor.SetNormalCursor(_droppeCursor);
    }

    private void mouseHook_MouseHooked(object sender, MouseHookedEventArgs e) {
      if (!_Piking) { return; }
      // The click does not sample: it applies the Mask taken on the last mouse move, ends picking
      // and cancels the hooked click.
      if (e.Message == 0x201) {// WM_LBUTTONDOWN
        _Piking = false;
        e.Cancel = true;
        pickBtn.ToolTip = Properties.Resources.T_PickStart;
        dropImg.Source = FindResource("Dropper1") as BitmapImage;
        MyCursor.SetNormalCursor(_normalCursor);
        _droppeCursor = MyCursor.DropperCursor();
        _normalCursor = MyCursor.NormalCursor();
        _Parent.AfterImage.Set(Mask);
        face.Fill = Cube.MakeImageBrush(_Parent.ImageNo, Colors.Transparent, _Parent.AfterImage);
        this.btnReset.IsEnabled = true;
      } else if (e.Message == 0x200) {// WM_MOUSEMOVE
        // R 255, G 128, B 0 shows as #FF8000.
        Mask = GetPixelColor(e.Point.X, e.Point.Y);
        Code.Content = string.Format("#{0:X2}{1:X2}{2:X2}", Mask.R, Mask.G, Mask.B);
        mask.Fill = new SolidColorBrush(Mask);
      }
    }

    /// <summary>
    /// 指定された座標の色を返す
    /// </summary>
    /// <param name="x">画面のX座標</param>
    /// <param name="y">画面のY座標</param>
    /// <returns>指定座標のピクセル色(System.Windows.Media.Color型)</returns>
    private Color GetPixelColor(int x, int y) {
      // 指定座標が取得できるサイズのビットマップを用意する
      using (var screenBmp = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
        // Copying a 1 × 1 area from (x, y) to (0, 0) leaves just that pixel in the bitmap.
        using (var bmpGraphics = Graphics.FromImage(screenBmp)) {
          // 指定座標が左上となるように、ビットマップに画面をコピーする
          bmpGraphics.CopyFromScreen(x, y, 0, 0, new System.Drawing.Size(1, 1));
          // ピクセル色を取得
          WinFormColor color = screenBmp.GetPixel(0, 0);
          // ピクセル色をSystem.Windows.Media.Color型に変換して返す
          return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
      }
    }

    private void ResetBtn_Click(object sender, RoutedEventArgs e) {
      btnReset.IsEnabled = false;
      Code.Content = string.Empty;
      // Transparent is applied to AfterImage at once, but Closing still restores BeforImage unless
      // OK is pressed.
      Mask = Colors.Transparent;
      _Parent.AfterImage.Set(Mask);
      mask.Fill = new SolidColorBrush(Mask);
      face.Fill = Cube.MakeImageBrush(_Parent.ImageNo, Colors.Transparent, _Parent.AfterImage);
    }

    private void OkBtn_Click(object sender, RoutedEventArgs e) {
      // Setting DialogResult closes a window shown with ShowDialog, and Closing then sees true and
      // keeps AfterImage.
      DialogResult = true;
    }
  }
}
