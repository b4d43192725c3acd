// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace ControlLibrary {
  public static class MsgBox {
    /// <summary>
    /// Shows text as a tip in the system tooltip colours, placed on the window, for the given time.
    /// With no window, the tip is placed on the screen instead.
    /// </summary>
    public static void PopupTip(Window? owner, string text, PlacementMode placement, int milliseconds, int fontSize)
      => PopupTip(owner, text, SystemColors.InfoTextColor, SystemColors.InfoColor, placement, milliseconds, fontSize);

    /// <summary>
    /// Shows text as a tip in the given colours, placed on the window, for the given time.
    /// </summary>
    public static void PopupTip(Window? owner, string text, Color foreground, Color background,
                                PlacementMode placement, int milliseconds, int fontSize) {
      var popup = new Popup {
        PlacementTarget = owner,
        Placement = placement,
        StaysOpen = true,
        Child = new Border {
          Background = new SolidColorBrush(background),
          BorderBrush = Brushes.Gray,
          BorderThickness = new Thickness(1),
          Padding = new Thickness(8, 4, 8, 4),
          Child = new TextBlock { Text = text, FontSize = fontSize, Foreground = new SolidColorBrush(foreground) }
        }
      };
      var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Math.Max(0, milliseconds)) };
      timer.Tick += (s, e) => {
        timer.Stop();
        popup.IsOpen = false;
      };
      popup.IsOpen = true;
      timer.Start();
    }

    /// <summary>
    /// A message box owned by the window (unowned when owner is null).
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon)
      => owner == null ? MessageBox.Show(text, caption, button, icon) : MessageBox.Show(owner, text, caption, button, icon);
  }
}
