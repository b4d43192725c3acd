/*
 * Builds one block of a 3×3×3 grid from its number 0–26, placed 1.05 apart starting at
 * -HalfCubeWidth. It builds either all six faces, or only a rotation mark on the face that color
 * selects.
 */
namespace Cubicpuzzle {
  // 各ブロック
  public class Block3D : System.Windows.Media.Media3D.ModelVisual3D
  {
    public BlockFace3D[] BlockFaceArray { get; private set; }
    public Cube3D Cube3D { get; private set; }
    public double OrigX { get; private set; }
    public double OrigY { get; private set; }
    public double OrigZ { get; private set; }

    public Block3D(Cube3D cube3d, int blockNo, int color = -1, int rotate = 0)
    {
      Cube3D = cube3d;

      // Block 13 is grid position (1,1,1); it returns with zero offsets and no faces.
      if (13 == blockNo) return;      // 中心ブロックのスキップ

      // For example, blockNo 14 gives indexes x=2, y=1, z=1.
      OrigX = -Cube3D.HalfCubeWidth + (blockNo % 3) * 1.05;
      OrigY = -Cube3D.HalfCubeWidth + (blockNo / 3 % 3) * 1.05;
      OrigZ = -Cube3D.HalfCubeWidth + (blockNo / 9) * 1.05;

      // When color is given, BlockFaceArray stays null and the loop ends after that one face.
      if (color < 0) BlockFaceArray = new BlockFace3D[6];

      for (int face = 0; face < 6; face++)
      {
        var index = Cube.BlockFace[blockNo, face];

        if (color < 0) BlockFaceArray[face] = new BlockFace3D(this, index, face, 0);
        else if (face == color)
        {
          new RotateMark3D(this, index, color, rotate);
          return;
        }
      }
    }
  }
}
