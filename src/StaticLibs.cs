using ControlLibrary;
using Settings = Cubicpuzzle.Properties.Settings;

namespace Cubicpuzzle // for C#
{ // Rotate direction
  /// <summary>
  /// These are rotation codes. None and End bracket the actual turns.
  /// </summary>
  public enum Command
  {
    None, Face, L90, R90, R180, End
  }
  // rotation piece control
  public enum RotationActive
  { // for StopRotation()
    Idle, Cube, Face
  }
  // step code for solver
  public enum StepCode
  {
    WhiteEdges, WhiteCorners, MidLayer,
    BlueCross, BlueCornersPos, BlueCorners, BlueEdges, CubeIsSolved
  }
}
