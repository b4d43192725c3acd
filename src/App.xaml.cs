using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using ControlLibrary;
using Settings = Cubicpuzzle.Properties.Settings;
using Res = Cubicpuzzle.Properties.Resources;

namespace Cubicpuzzle {
  public partial class App : Application {
    /// <summary>
    /// This program's folder under the user's application data: the settings file and pasted pictures.
    /// </summary>
    public static string WorkPath { get; } = Directory.CreateDirectory(
      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cubicpuzzle")).FullName;

    /// <summary>
    /// The named WPF colours, Transparent among them.
    /// </summary>
    public static List<ColorData> ColorList { get; } = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
      .Select(p => new ColorData((Color)p.GetValue(null)!, p.Name)).ToList();

    public static VoiceListener VListen { get; private set; } = null!;
    public static AssemblyName VerInfo { get; } = Assembly.GetExecutingAssembly().GetName();

    public static bool isWinMode { get; private set; }
    public static bool isSaver { get; private set; }
    public static bool isPreview { get; private set; }
    public static bool isWallpaper { get; private set; }
    /// <summary>
    /// Settings.FrameBox as read at start; a change takes effect at the next start.
    /// </summary>
    public static bool NoFrame { get; private set; }

    [DllImport("user32.dll")] static extern nint SetParent(nint child, nint parent);
    [DllImport("user32.dll")] static extern int SetWindowLong(nint hwnd, int index, int value);
    [DllImport("user32.dll")] static extern bool GetClientRect(nint hwnd, out RECT rect);
    [DllImport("user32.dll")] static extern bool SetWindowPos(nint hwnd, nint after, int x, int y, int cx, int cy, uint flags);
    struct RECT { public int Left, Top, Right, Bottom; }

    protected override void OnStartup(StartupEventArgs e) {
      base.OnStartup(e);
      VListen = new VoiceListener();
      Settings.Default.LoadSetting();
      NoFrame = Settings.Default.FrameBox;

      // Screen-saver convention: /s, /p HWND, /c (also written /c:1234 or /p:1234), in any case; /w is a wallpaper.
      string arg = e.Args.FirstOrDefault() ?? string.Empty;
      char mode = arg.Length > 1 ? char.ToLowerInvariant(arg[1]) : ' ';
      string value = arg.Length > 3 ? arg.Substring(3) : e.Args.ElementAtOrDefault(1) ?? string.Empty;
      switch (mode) {
        case 's':
          isSaver = true;
          new SaverWindow { Topmost = true, WindowState = WindowState.Maximized, ShowInTaskbar = false }.Show();
          break;
        case 'p':
          isPreview = true;
          if (!long.TryParse(value, out long parent)) { Shutdown(); return; }
          ShowInside((nint)parent);
          break;
        case 'w':
          isPreview = isWallpaper = true;
          var wallpaper = new SaverWindow { WindowState = WindowState.Maximized, ShowInTaskbar = false };
          // Sent to the bottom whenever it is activated, so it stays behind the other windows.
          wallpaper.Activated += (s, a) => SetWindowPos(new WindowInteropHelper(wallpaper).Handle, 1, 0, 0, 0, 0, 0x13); // HWND_BOTTOM; NOSIZE|NOMOVE|NOACTIVATE
          wallpaper.Show();
          break;
        case 'c':
          // The dialog is the main window: when it closes the program ends, and nothing else starts.
          new SettingDlg().ShowDialog();
          return;
        default:
          isWinMode = true;
          new MainWindow().Show();
          break;
      }
      if (Settings.Default.Listen && VListen.Enable)
        VListen.SetState(true);
    }

    /// <summary>
    /// The preview: a child window that fills the given window's client area.
    /// </summary>
    void ShowInside(nint parent) {
      var window = new SaverWindow { ShowInTaskbar = false };
      window.SourceInitialized += (s, a) => {
        nint handle = new WindowInteropHelper(window).Handle;
        SetWindowLong(handle, -16, 0x50000000); // GWL_STYLE: WS_CHILD | WS_VISIBLE
        SetParent(handle, parent);
        GetClientRect(parent, out RECT rect);
        SetWindowPos(handle, 0, 0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top, 0x14); // NOZORDER|NOACTIVATE
      };
      window.Show();
    }

    protected override void OnExit(ExitEventArgs e) {
      Settings.Default.SaveSetting();
      base.OnExit(e);
    }

    /// <summary>
    /// A box with the program's name and version, owned by the window of that handle.
    /// </summary>
    public static void AboutDlg(nint handle) {
      var owner = HwndSource.FromHwnd(handle)?.RootVisual as Window;
      MsgBox.Show(owner, $"{Res.AppName2}\nVersion {VerInfo.Version}", Res.AppName,
        MessageBoxButton.OK, MessageBoxImage.Information);
    }

    /// <summary>
    /// Deletes a picture that this program made in WorkPath (a pasted ClipImageN.png); any other file stays.
    /// </summary>
    public static void UnusedFile(string file) {
      if (string.IsNullOrEmpty(file)) return;
      string path = Path.GetFullPath(file);
      if (!string.Equals(Path.GetDirectoryName(path), WorkPath, StringComparison.OrdinalIgnoreCase)) return;
      if (!Regex.IsMatch(Path.GetFileName(path), @"^ClipImage\d+\.png$", RegexOptions.IgnoreCase)) return;
      try { File.Delete(path); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }
  }
}
