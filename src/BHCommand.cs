/*
 * A small dialog reads a move string and passes it to its owner MainWindow, which either runs
 * BHSolution on it or, when Ctrl is held, generates a code through CubicSolver. Each of these
 * calls gets a callback from this window: Step shows progress in the step label, and Solver puts
 * the generated code in the text box and shows a tip. The window position is restored from
 * settings once a handle exists and saved on closing. On load, the theme is set up and a message
 * hook routes system menu and theme messages.
 */
namespace Cubicpuzzle {
  public partial class BHCommand
  {
    /// <summary>
    /// The handle is fetched again on each access and only exists after the source is initialized,
    /// which is why the hook is added in Loaded.
    /// </summary>
    private nint Handle { get { return new System.Windows.Interop.WindowInteropHelper(this).Handle; } }

    ControlLibrary.ColorTheme _Theme = new ControlLibrary.ColorTheme();

    public BHCommand()
    {
      InitializeComponent();
      Loaded += BHCommand_Loaded;
      MouseLeftButtonDown += (s, e) => { DragMove(); };

      // SourceInitialized fires once the window handle exists but before the window is shown, so
      // the saved position is applied without a visible jump.
      SourceInitialized += (s, e) =>
      {
        ControlLibrary.Win32API.SetWindowPosition(Properties.Settings.Default.BHCommdDlg, this, true, false);
      };

      Closing += (s, e) =>
      {
        Properties.Settings.Default.BHCommdDlg = ControlLibrary.Win32API.GetWindowPosition(this, "");
      };
    }

    private void BHCommand_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      _Theme.Setup(null, false, true, true);
      System.Windows.Interop.HwndSource.FromHwnd(Handle).AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));

      command.Focus();
    }

    private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
      // The hook always returns zero; handled is set by SystemMenu or when CheckTheme returns
      // true.
      ControlLibrary.Win32API.SystemMenu(null, msg, wParam, ref handled);
      if (_Theme.CheckTheme(null, msg, lParam, true)) handled = true;
      return System.IntPtr.Zero;
    }

    private void command_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Enter in the text box takes the same path as the OK button; the null event args are not
      // read there.
      if (System.Windows.Input.Key.Return == e.Key)
        OKbutton_Click(this, null);
    }

    private void Solver(string code)
    {
      command.Text = code;

      string text = Properties.Resources.M_BHSolver;

      // 手数表示

      if (Owner is MainWindow main && !main.IsBusy)
      {
        var list = main.CmdAnalyz(code);
        // The step count is half the number of items CmdAnalyz returns, so 10 items show "5
        // Steps."; it is skipped while the owner is busy.
        text += $"\n{list.Count / 2} Steps.";
      }

      ControlLibrary.MsgBox.PopupTip(this, text, System.Windows.Media.Colors.Blue, System.Windows.Media.Colors.WhiteSmoke, System.Windows.Controls.Primitives.PlacementMode.Center, 2000, 12);
    }

    private void Step(string code) { step.Content = code; }

    private void OKbutton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // Nothing happens without a MainWindow owner or while it is busy.
      if (Owner is not MainWindow main || main.IsBusy) return;

      // Only Ctrl on its own matches, so Ctrl+Shift falls through to the normal run.
      if (System.Windows.Input.ModifierKeys.Control == System.Windows.Input.Keyboard.Modifiers)      // 解答コード生成
      {
        main.CubicSolver("", Solver);
        return;
      }

      string code = command.Text.Trim();
      if (string.IsNullOrEmpty(code)) return;

      // チェック
      string pat = @"^[FBLRUD'2. ]+$";
      // Only the letters F, B, L, R, U and D, the apostrophe, 2, dot and space are accepted; "R U'
      // F2" passes, "r" or "X" fails.
      if (!System.Text.RegularExpressions.Regex.IsMatch(code, pat))
      {
        ControlLibrary.MsgBox.PopupTip(this, Properties.Resources.W_BHCommand, System.Windows.Media.Colors.Red, System.Windows.Media.Colors.WhiteSmoke, System.Windows.Controls.Primitives.PlacementMode.Center, 2000, 12);
        command.Focus();
        return;
      }

      main.BHSolution(code, "", Step);      // BH解法を実行する。
    }

    private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e) { Close(); }
  }
}
