using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Cubicpuzzle {
  /// <summary>
  /// One face of a block: a square that shows a sticker, a centre or the black body.
  /// </summary>
  public class BlockFace3D {
    /// <summary>
    /// Outward normal and picture-up direction of each side: 0 -z, 1 -x, 2 -y, 3 +x, 4 +y, 5 +z.
    /// </summary>
    static readonly Vector3D[] Normal = {
      new Vector3D(0, 0, -1), new Vector3D(-1, 0, 0), new Vector3D(0, -1, 0),
      new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), new Vector3D(0, 0, 1)
    };
    static readonly Vector3D[] Up = {
      new Vector3D(0, -1, 0), new Vector3D(0, 0, 1), new Vector3D(0, 0, 1),
      new Vector3D(0, 0, 1), new Vector3D(0, 0, 1), new Vector3D(0, 1, 0)
    };
    static readonly DiffuseMaterial Black = new DiffuseMaterial(Brushes.Black);

    readonly Block3D Block;
    readonly GeometryModel3D Geometry;

    public int FaceNo { get; private set; }
    public int CurrentColor { get; private set; } = -1;
    public int CurrentAngle { get; private set; } = -1;

    public BlockFace3D(Block3D block, int faceNo, int side, double offset) {
      Block = block;
      FaceNo = faceNo;
      var points = new Point3D[4];
      Face3D(block, side, points, offset);
      var mesh = new MeshGeometry3D {
        Positions = new Point3DCollection(points),
        TriangleIndices = new Int32Collection(new[] { 0, 1, 2, 0, 2, 3 }),
        TextureCoordinates = new PointCollection(new[] {
          new System.Windows.Point(0, 0), new System.Windows.Point(0, 1), new System.Windows.Point(1, 1), new System.Windows.Point(1, 0)
        })
      };
      Geometry = new GeometryModel3D(mesh, Black);
      block.Children.Add(new ModelVisual3DCube(this, Geometry));
    }

    /// <summary>
    /// Black for color -1; else the colour's material turned by angle, or the mark's.
    /// </summary>
    public void ChangeColor(int color, int angle, bool mark) {
      CurrentColor = color;
      CurrentAngle = angle;
      if (color < 0) Geometry.Material = Black;
      else Geometry.Material = mark ? Block.Cube3D.MarkFace[angle] : Block.Cube3D.Materials[angle][color];
    }

    /// <summary>
    /// Fills the corners of the block's square on that side: top-left, bottom-left, bottom-right, top-right,
    /// seen from outside with picture-up on top, moved along the side's axis by offset.
    /// </summary>
    public static void Face3D(Block3D block, int side, Point3D[] points, double offset) {
      Vector3D n = Normal[side], up = Up[side];
      Vector3D right = Vector3D.CrossProduct(up, n);
      // The block spans Orig to Orig + BlockWidth; sides 0-2 lie on its lower plane, 3-5 on its upper one.
      double half = Cube3D.BlockWidth / 2;
      var centre = new Point3D(block.OrigX + half, block.OrigY + half, block.OrigZ + half) + (half + offset * (side < 3 ? -1 : 1)) * n;
      points[0] = centre + half * (up - right);
      points[1] = centre - half * (up + right);
      points[2] = centre + half * (right - up);
      points[3] = centre + half * (up + right);
    }
  }
}
