// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ControlLibrary {
  public class EventColorPickerArgs : EventArgs {
    public EventColorPickerArgs(Color color) { this.color = color; }

    /// <summary>
    /// The picked colour.
    /// </summary>
    public Color color { get; }
  }

  /// <summary>
  /// A small modeless colour picker: A, R, G and B sliders, a preview, OK and Cancel.
  /// OK raises EventColorOK with the colour and closes the window.
  /// </summary>
  public class ColorPickDlg : Window {
    public delegate void EventColorHandler(object sender, EventColorPickerArgs e);
    public event EventColorHandler? EventColorOK;

    private readonly Slider[] _sliders = new Slider[4]; // A, R, G, B
    private readonly Rectangle _preview = new Rectangle { Height = 40, Stroke = Brushes.Gray, Margin = new Thickness(0, 6, 0, 2) };
    private readonly TextBlock _code = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };

    public ColorPickDlg(Window owner) {
      Owner = owner;
      SizeToContent = SizeToContent.WidthAndHeight;
      ResizeMode = ResizeMode.NoResize;
      ShowInTaskbar = false;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;

      var panel = new StackPanel { Margin = new Thickness(8), MinWidth = 240 };
      for (int i = 0; i < 4; i++) {
        var row = new DockPanel();
        row.Children.Add(new Label { Content = "ARGB"[i].ToString(), Width = 24 });
        _sliders[i] = new Slider { Minimum = 0, Maximum = 255, SmallChange = 1, LargeChange = 16,
                                   IsSnapToTickEnabled = true, TickFrequency = 1, VerticalAlignment = VerticalAlignment.Center };
        _sliders[i].ValueChanged += (s, e) => UpdatePreview();
        row.Children.Add(_sliders[i]);
        panel.Children.Add(row);
      }
      panel.Children.Add(_preview);
      panel.Children.Add(_code);

      var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(4) };
      ok.Click += (s, e) => {
        EventColorOK?.Invoke(this, new EventColorPickerArgs(Picked));
        Close();
      };
      var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness(4) };
      cancel.Click += (s, e) => Close();
      var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
      buttons.Children.Add(ok);
      buttons.Children.Add(cancel);
      panel.Children.Add(buttons);

      Content = panel;
      UpdatePreview();
    }

    private Color Picked => Color.FromArgb((byte)_sliders[0].Value, (byte)_sliders[1].Value, (byte)_sliders[2].Value, (byte)_sliders[3].Value);

    /// <summary>
    /// Sets the title and the starting colour, and places the window just below the target combo box.
    /// </summary>
    public void setData(ComboBox target, string title, Color color) {
      Title = title;
      _sliders[0].Value = color.A;
      _sliders[1].Value = color.R;
      _sliders[2].Value = color.G;
      _sliders[3].Value = color.B;
      if (PresentationSource.FromVisual(target)?.CompositionTarget is CompositionTarget device) {
        Point p = device.TransformFromDevice.Transform(target.PointToScreen(new Point(0, target.ActualHeight)));
        WindowStartupLocation = WindowStartupLocation.Manual;
        Left = p.X;
        Top = p.Y;
      }
    }

    private void UpdatePreview() {
      Color color = Picked;
      _preview.Fill = new SolidColorBrush(color);
      _code.Text = color.ToString();
    }
  }
}
