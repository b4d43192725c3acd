/*
 * Builds a flat textured square that shows a rotation arrow image on one face of a block and adds
 * it to the block's children. Face3D supplies four corner points offset from the face by Distance,
 * and those points are pulled inward before the mesh is made. The image is chosen by rotate, and
 * the texture is turned about its centre by the angle MarkRotete returns for the face color.
 */
namespace Cubicpuzzle {
  public class RotateMark3D
  {
    static readonly string[] MarkFiles = new string[] { "Rotate90R.png", "Rotate90L.png", "Rotate180R.png" };

    const double Distance = 0.2;      // 4面の面中央からの距離

    // 各ブロック
    public RotateMark3D(Block3D block, int faceNo, int faceColor, int rotate)
    {
      // Only face numbers 0–47 get a mark; any other value adds nothing.
      if (48 <= faceNo || faceNo < 0) return;

      System.Windows.Media.Media3D.Point3D[] origPoints = new System.Windows.Media.Media3D.Point3D[4];
      // The offset is negative for face colors 0–2 and positive for the others.
      BlockFace3D.Face3D(block, faceColor, origPoints, (faceColor < 3 ? -Distance : Distance));

      // 横スパン
      var h_diff = System.Windows.Media.Media3D.Point3D.Subtract(origPoints[2], origPoints[0]);
      var h_point0 = System.Windows.Media.Media3D.Point3D.Add(origPoints[0], System.Windows.Media.Media3D.Vector3D.Multiply(0.04, h_diff));
      var h_point1 = System.Windows.Media.Media3D.Point3D.Add(origPoints[0], System.Windows.Media.Media3D.Vector3D.Multiply(0.96, h_diff));

      // 縦スパン
      var v_diff = System.Windows.Media.Media3D.Point3D.Subtract(origPoints[3], origPoints[1]);
      var v_point0 = System.Windows.Media.Media3D.Point3D.Add(origPoints[1], System.Windows.Media.Media3D.Vector3D.Multiply(0.04, v_diff));
      var v_point1 = System.Windows.Media.Media3D.Point3D.Add(origPoints[1], System.Windows.Media.Media3D.Vector3D.Multiply(0.96, v_diff));

      var main = System.Windows.Application.Current.MainWindow as MainWindow;
      // rotate%3 picks the image: 0 gives Rotate90R, 1 gives Rotate90L, 2 gives Rotate180R, and
      // rotate 4 gives Rotate90L.
      var brush = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new System.Uri($"{Cube.PackApp}{MarkFiles[rotate % 3]}")));
      brush.Transform = new System.Windows.Media.RotateTransform(main.MarkRotete(faceColor), 0.5, 0.5);

      // The corners are passed in this order so that texture corners (0,0), (1,0), (1,1) and (0,1)
      // fall in turn around the square.
      block.Children.Add(CreateMesh(h_point0, v_point1, h_point1, v_point0, new System.Windows.Media.Media3D.DiffuseMaterial(brush)));
    }

    System.Windows.Media.Media3D.ModelVisual3D CreateMesh(
      System.Windows.Media.Media3D.Point3D p0,
      System.Windows.Media.Media3D.Point3D p1,
      System.Windows.Media.Media3D.Point3D p2,
      System.Windows.Media.Media3D.Point3D p3,
      System.Windows.Media.Media3D.DiffuseMaterial material
      )
    {
      var mesh = new System.Windows.Media.Media3D.MeshGeometry3D();
      mesh.Positions = new System.Windows.Media.Media3D.Point3DCollection([p0, p1, p2, p3]);
      // The triangles 0-2-1 and 0-3-2 split the square along the diagonal from 0 to 2, and their
      // winding sets which side faces front.
      mesh.TriangleIndices = new System.Windows.Media.Int32Collection([0, 2, 1, 0, 3, 2]);
      mesh.TextureCoordinates = new System.Windows.Media.PointCollection([
        new System.Windows.Point(0, 0),
        new System.Windows.Point(1, 0),
        new System.Windows.Point(1, 1),
        new System.Windows.Point(0, 1),
      ]);

      return new System.Windows.Media.Media3D.ModelVisual3D()
      {
        Content = new System.Windows.Media.Media3D.GeometryModel3D(mesh, material)
      };
    }
  }
}
