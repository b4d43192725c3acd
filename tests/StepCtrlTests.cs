using Xunit;

namespace Cubicpuzzle.Tests {
  /// <summary>
  /// StepCtrl maps relative codes (up, front, right, back, left, down) to sides through Cube.RelativeToColor.
  /// </summary>
  public class StepCtrlTests {
    [Fact]
    public void SideZeroUpUsesRowsZeroToThree() {
      // F at each of the four fronts 1..4; R2 with front 1: right = -z x -x = +y, side 4.
      var ctrl = new StepCtrl(0, 3);
      Assert.Equal(new[] { 3, 6, 9, 12 }, new[] { ctrl.Steps(0)[0], ctrl.Steps(1)[0], ctrl.Steps(2)[0], ctrl.Steps(3)[0] });
      Assert.Equal(new[] { 13 }, new StepCtrl(0, 7).Steps(0));
    }

    [Fact]
    public void SideFiveUpUsesRowsFourToSeven() {
      // U, R and D' with front 2: up 5, right = +z x -y = +x, side 3, down 0.
      Assert.Equal(new[] { 15, 9, 2 }, new StepCtrl(5, 0, 6, 17).Steps(1));
    }
  }
}
