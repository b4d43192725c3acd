using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using ControlLibrary;
using Settings = Cubicpuzzle.Properties.Settings;

namespace Cubicpuzzle {
  public partial class MainWindow : Window {
    /// <summary>
    /// Move letters of sides 0..5; a letter alone turns clockwise, with 2 a half turn, with ' counter-clockwise.
    /// </summary>
    const string MoveLetters = "DLFRBU";
    static readonly string[] KindMarks = { "", "2", "'" };

    /// <summary>
    /// The window's background colour.
    /// </summary>
    public static Color BackColor { get; set; } = Colors.Transparent;

    readonly Cube3D cube3D = new Cube3D();
    public Cube Cube => cube3D.Cube;

    /// <summary>
    /// True while turns run or the solver works.
    /// </summary>
    public bool IsBusy { get; private set; }
    RotationActive Rotation = RotationActive.Idle;
    bool StopRequested;

    public MainWindow() {
      InitializeComponent();
      if (App.NoFrame || App.isSaver || App.isPreview) {
        WindowStyle = WindowStyle.None;
        // A layered child window is not drawn in the preview, so only that mode stays opaque.
        AllowsTransparency = App.isWallpaper || !App.isPreview;
      }
      Background = new SolidColorBrush(BackColor);

      // Front-right-above the cube, up along +z.
      double up = Cube3D.CameraUpAngle, right = Cube3D.CameraRightAngle;
      var look = -Cube3D.CameraDistance * new Vector3D(Math.Cos(up) * Math.Sin(right), -Math.Cos(up) * Math.Cos(right), Math.Sin(up));
      camera.Position = new Point3D() - look;
      camera.LookDirection = look;
      camera.FieldOfView = Cube3D.CameraViewAngle;
      viewport.Children.Add(cube3D);
      cube3D.SetColorOfAllBlock();

      if (App.isWinMode) {
        MouseLeftButtonDown += (s, e) => DragMove();
        SourceInitialized += (s, e) => Win32API.SetWindowPosition(Settings.Default.MainWindow, this);
        Closing += (s, e) => Settings.Default.MainWindow = Win32API.GetWindowPosition(this);
      }
      Closing += (s, e) => StopRotation();
      if (App.isSaver || App.isPreview) Loaded += (s, e) => Play();
    }

    protected override void OnKeyDown(KeyEventArgs e) {
      if (Key.Escape == e.Key) {
        StopRotation();
        e.Handled = true;
        return;
      }
      base.OnKeyDown(e);
    }

    private void Setting_Click(object sender, RoutedEventArgs e) {
      var dlg = new SettingDlg { Owner = this };
      if (true != dlg.ShowDialog()) return;
      Background = new SolidColorBrush(BackColor);
      if (dlg.IsAllFace) {
        cube3D.SetMaterial();
        cube3D.SetColorOfAllBlock();
      }
    }

    private void BHCommand_Click(object sender, RoutedEventArgs e) => new BHCommand { Owner = this }.Show();

    private void Close_Click(object sender, RoutedEventArgs e) => Close();

    /// <summary>
    /// The mark on a side turns with that side's centre.
    /// </summary>
    public double MarkRotete(int side) => 90 * Cube.GetCenterSlope(side);

    /// <summary>
    /// Two entries a turn: the side, then (int)Command.R90, R180 or L90. Spaces and '.' part turns.
    /// </summary>
    public List<int> CmdAnalyz(string code) {
      var list = new List<int>();
      foreach (char c in code) {
        int side = MoveLetters.IndexOf(c);
        if (0 <= side) {
          list.Add(side);
          list.Add((int)Command.R90);
        } else if (list.Count > 0 && ('2' == c || '\'' == c)) {
          list[list.Count - 1] = (int)('2' == c ? Command.R180 : Command.L90);
        }
      }
      return list;
    }

    /// <summary>
    /// The turn codes of a code: side * 3 + kind (0 clockwise, 1 half turn, 2 counter-clockwise).
    /// </summary>
    List<int> TurnCodes(string code) {
      var list = CmdAnalyz(code);
      var codes = new List<int>();
      for (int i = 0; i < list.Count; i += 2)
        codes.Add(TurnCode(list[i], (Command)list[i + 1]));
      return codes;
    }

    public static int TurnCode(int side, Command command) => side * 3 + (Command.R90 == command ? 0 : Command.R180 == command ? 1 : 2);

    public static string MoveText(int code) => MoveLetters[code / 3] + KindMarks[code % 3];

    /// <summary>
    /// Runs the code's turns one after another. At each step ('.') step gets the title and "n/m", and at the
    /// end the title alone.
    /// </summary>
    public void BHSolution(string code, string title, Action<string> step) => BHSolution(code, title, step, null);

    void BHSolution(string code, string title, Action<string> step, Action? done) {
      var steps = code.Split('.').Select(TurnCodes).Where(turns => turns.Count > 0).ToList();
      IsBusy = true;
      Rotation = RotationActive.Face;
      StopRequested = false;
      int stepNo = 0, turnNo = 0;
      void Next() {
        if (StopRequested || stepNo == steps.Count) {
          IsBusy = false;
          Rotation = RotationActive.Idle;
          step(title);
          done?.Invoke();
          return;
        }
        if (0 == turnNo) step($"{title} {stepNo + 1}/{steps.Count}".Trim());
        int turn = steps[stepNo][turnNo];
        if (++turnNo == steps[stepNo].Count) { stepNo++; turnNo = 0; }
        Turn(turn, Next);
      }
      Next();
    }

    /// <summary>
    /// Ends a run of turns after the turn in hand.
    /// </summary>
    public void StopRotation() {
      if (RotationActive.Idle != Rotation) StopRequested = true;
    }

    /// <summary>
    /// Turns the side's nine blocks in Settings.Speed milliseconds, then turns the model and repaints.
    /// </summary>
    void Turn(int code, Action next) {
      int side = code / 3, kind = code % 3;
      var marks = new[] { -1, -1, -1 };  // clockwise, counter-clockwise, half turn
      marks[kind == 0 ? 0 : kind == 2 ? 1 : 2] = Cube3D.BlockNoOfOneFace[side, 1];
      cube3D.AddMark(marks, side);

      var rotation = new AxisAngleRotation3D(Cube3D.RotationAxis[side], 0);
      var transform = new RotateTransform3D(rotation);
      foreach (var block in cube3D.CubeFaceBlockArray[side]) block.Transform = transform;
      var animation = new DoubleAnimation(Cube3D.RotMoveAngle[kind + 1], TimeSpan.FromMilliseconds(Settings.Default.Speed));
      animation.Completed += (s, e) => {
        Cube.Rotate(code);
        foreach (var block in cube3D.CubeFaceBlockArray[side]) block.Transform = Transform3D.Identity;
        cube3D.SetColorOfAllFaces();
        cube3D.SetColorOfCenterFace(code);
        cube3D.ClearMark();
        next();
      };
      rotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, animation);
    }

    /// <summary>
    /// Solves, off the UI thread, the cube as it would be after code, and hands solver the answer: the turns
    /// of a step parted by spaces, the steps parted by " . ".
    /// </summary>
    public void CubicSolver(string code, Action<string> solver) {
      IsBusy = true;
      var cube = new Cube(Cube);
      foreach (int turn in TurnCodes(code)) cube.Rotate(turn);
      Task.Run(() => LayerSolver.Solve(cube)).ContinueWith(task => {
        IsBusy = false;
        solver(string.Join(" . ", task.Result.Where(step => step.Count > 0).Select(step => string.Join(" ", step.Select(MoveText)))));
      }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// The screen saver: 20 random turns, then the solver's answer, again and again.
    /// </summary>
    void Play() {
      var random = new Random();
      string mix = string.Join(" ", Enumerable.Range(0, 20).Select(i => MoveText(random.Next(18))));
      BHSolution(mix, Properties.Resources.T_Mix, text => { }, () =>
        CubicSolver("", answer => BHSolution(answer, Properties.Resources.T_Solver, text => { }, Play)));
    }
  }
}
