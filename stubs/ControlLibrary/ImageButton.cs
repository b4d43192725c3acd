// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ControlLibrary {
  /// <summary>
  /// A button that shows a picture from its DataContext: the MicOn property, or MicOff while IsDisable is true.
  /// </summary>
  public class ImageButton : Button {
    public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register(
      nameof(IsCollapsed), typeof(bool), typeof(ImageButton), new PropertyMetadata(false, (d, e) => ((ImageButton)d).Update()));

    public static readonly DependencyProperty IsDisableProperty = DependencyProperty.Register(
      nameof(IsDisable), typeof(bool), typeof(ImageButton), new PropertyMetadata(false, (d, e) => ((ImageButton)d).Update()));

    public ImageButton() {
      DataContextChanged += (s, e) => Update();
    }

    /// <summary>
    /// True hides the button (Visibility.Collapsed).
    /// </summary>
    public bool IsCollapsed {
      get => (bool)GetValue(IsCollapsedProperty);
      set => SetValue(IsCollapsedProperty, value);
    }

    /// <summary>
    /// True shows the DataContext's MicOff picture instead of MicOn.
    /// </summary>
    public bool IsDisable {
      get => (bool)GetValue(IsDisableProperty);
      set => SetValue(IsDisableProperty, value);
    }

    private void Update() {
      Visibility = IsCollapsed ? Visibility.Collapsed : Visibility.Visible;
      object? context = DataContext;
      object? picture = context?.GetType().GetProperty(IsDisable ? "MicOff" : "MicOn")?.GetValue(context);
      Content = picture is ImageSource source ? new Image { Source = source } : picture;
    }
  }
}
