/*
 * Builds a WPF 3D cube from 27 Block3D children and keeps their painted faces in step with a Cube
 * model. The constructor creates the model and fills the material arrays from its brushes. It then
 * adds the blocks and sorts each block's faces by face number into 48 movable faces and 6 fixed
 * center faces. The SetColor and Reset methods read colors and angles from the model and pass them
 * to those faces, while AddMark and ClearMark add and remove up to three extra mark blocks as
 * later children.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Windows.Media;


namespace Cubicpuzzle {
  /// <summary>
  /// ３D空間で回転処理のあるキューブ
  /// </summary>
  public class Cube3D : ModelVisual3D {

    /// <summary>
    /// ブロックの幅
    /// </summary>
    public const double BlockWidth = 1;

    /// <summary>
    /// ブロックの間隔
    /// </summary>
    public const double BlockSpacing = 0.05;

    /// <summary>
    /// キューブの１辺
    /// </summary>
    public const double CubeWidth = BlockWidth * 3 + BlockSpacing * 2; //3.1;

    /// <summary>
    /// キューブの半分
    /// </summary>
    public const double HalfCubeWidth = BlockWidth * 3 / 2 + BlockSpacing; //1.55;

    /// <summary>
    /// カメラ距離
    /// </summary>
    public const double CameraDistance = CubeWidth * 4;

    /// <summary>
    /// The two camera tilts are in radians (25 degrees, about 0.436 each), whereas CameraViewAngle
    /// stays in degrees.
    /// </summary>
    public const double CameraUpAngle = Math.PI * 25 / 180;
    public const double CameraRightAngle = Math.PI * 25 / 180;
    public const double CameraViewAngle = 40;

    /// <summary>
    /// ３Ｄキューブ
    /// </summary>
    public Cube Cube { get; private set; }

    /// <summary>
    /// 各面の１行目が上　左側、前面、右側、背面 = 0 〜 3 と書かれている
    /// </summary>
    public Block3D[][] CubeFaceBlockArray { get; private set; }

    /// <summary>
    /// 回転印
    /// </summary>
    private Block3D[] RotateMarkArray;

    /// <summary>
    /// 面の配列
    /// </summary>
    public BlockFace3D[] MovableFaceArray { get; private set; }

    /// <summary>
    /// キューブ操作に使用する回転軸
    /// </summary>
    public static Vector3D[] RotationAxis { get; private set; } = {
        new Vector3D( 0, 0, 1), //前面
        new Vector3D( 1, 0, 0), //右側
        new Vector3D( 0, 1, 0), //上面
        new Vector3D(-1, 0, 0), //左側
        new Vector3D( 0,-1, 0), //下面
        new Vector3D( 0, 0,-1), //背面
    };

    /// <summary>
    /// 各面の回転に必要な軸方向への回転角度
    /// </summary>
    public static int[][] FullMoveAngle { get; private set; } = {
        new[] {-90,   0,   0}, //y -90〜90,0 or 0,0,-180
        new[] {  0,   0,  90}, //x 270,180,90,or 0
        new[] {  0,   0,   0},
        new[] {  0,   0, -90}, //x 90,180,270or0
        new[] {  0,   0, 180}, //x0or-180 z180or-180
        new[] { 90,   0,   0}, //y 90〜-90,0 or 0,0,-180
    };

    /// <summary>
    /// 各面の回転に必要な軸方向への回転角度
    /// </summary>
    public static int[] RotMoveAngle { get; private set; } = {
       0, 90, 180, -90
    };

    /// <summary>
    /// 元の色最上面がorangeの場合、
    /// 中央に立ててnorth,east,south,westと90度回したときに現れる新たな４面の色と
    /// 元の色が上面（orange=0）の場合に4面（north,east,south,west)が現れる配列
    /// </summary>
    public static int[][] FullMoveTopColor { get; private set; } = {
        new[] { 2, 3, 4, 1 }, //Blue-0,  yellow+0,  red+0,    white+0
        new[] { 5, 2, 0, 4 }, //Blue+90, green+0,   orange+0, red-90
        new[] { 5, 3, 0, 1 }, //Blue-180,green-90,  orange-1, yellow-90
        new[] { 5, 4, 0, 2 }, //Blue+90, green-180, orange-2, red+90
        new[] { 5, 1, 0, 3 }, //Blue-90, green+90,  orange-3, white+90
        new[] { 4, 3, 2, 1 }  //Blue+180,red-180,   white-180,yellow+180
    };

    /// <summary>
    /// Block numbers follow column + 3 × row + 9 × layer, with layer 0 at the front: the left
    /// column starts 0, 3, 6, the top row starts 0, 1, 2, 9 and the back layer is 18 to 26. Rows
    /// here run front, left, top, right, bottom, back, which is not RotationAxis order.
    /// </summary>
    public static int[,] BlockNoOfOneFace { get; private set; } = {
        //前面以外の面はtransform処理されるので左上の値から素直に並んでいない場合がある。
        { 0, 1, 2, 3, 4, 5, 6, 7, 8   }, //前
        { 0, 3, 6, 9,12,15,18,21,24   },//左側
        { 0, 1, 2, 9,10,11,18,19,20   },//上面
        { 2, 5, 8,11,14,17,20,23,26   },//右側
        { 6, 7, 8,15,16,17,24,25,26   },//下面
        { 18,19,20,21,22,23,24,25,26  } //背面
    };

    /// <summary>
    /// 目印のマテリアル
    /// </summary>
    public DiffuseMaterial[] MarkFace { get; private set; } = new DiffuseMaterial[4];

    /// <summary>
    /// ６つの面のBrush
    /// </summary>
    public DiffuseMaterial[][] Materials= new DiffuseMaterial[][] {
      new DiffuseMaterial[6], new DiffuseMaterial[6], new DiffuseMaterial[6], new DiffuseMaterial[6]
    };

    /// <summary>
    /// Center faces sit at FaceNo − 48, and this class always repaints each one with its own index
    /// as color.
    /// </summary>
    private BlockFace3D[] FixedFaceArray;


    /// <summary>
    /// オブジェクトの初期化
    /// </summary>
    public Cube3D() {
      this.Cube = new Cube();
      SetMaterial();
      RotateMarkArray = new Block3D[3];
      MovableFaceArray = new BlockFace3D[48];
      FixedFaceArray = new BlockFace3D[6];
      // The blocks are the first children added, so Children[0..26] match block numbers, which the
      // CubeFaceBlockArray lookup below relies on.
      for (int i = 0; i < 27; i++) {
        var block = new Block3D(this, i, -1, 0);
        Children.Add(block);
        if (block.BlockFaceArray == null) { continue; }
        foreach (var bface in block.BlockFaceArray) {
          // Faces 0–47 fill MovableFaceArray by number, and faces 48–53 fill FixedFaceArray (face
          // 50 goes to slot 2). Any other number is dropped.
          if (0 <= bface.FaceNo && bface.FaceNo < 48) {
            MovableFaceArray[bface.FaceNo] = bface;
          } else if (48 <= bface.FaceNo) {
            var order = bface.FaceNo - 48;
            if (0 <= order && order < 6) {
              FixedFaceArray[order] = bface;
            }
          }
        }
      }
      CubeFaceBlockArray = new Block3D[6][];
      for (int i = 0; i < 6; i++) {
        CubeFaceBlockArray[i] = new Block3D[9];
        for (int k = 0; k < 9; k++) {
          // Side 3, slot 1 looks up BlockNoOfOneFace[3,1] = 5 and so takes block 5.
          CubeFaceBlockArray[i][k] = (Block3D)Children[BlockNoOfOneFace[i,k]];
        }
      }
    }

    /// <summary>
    /// 指定した座標に印を表示する
    /// </summary>
    /// <param name="Marks">黒(0),白(1),黄(2)のブロックに印を付ける</param>
    /// <param name="color">色ブロックに付ける印</param>
    public void AddMark(int[] Marks,int color)
    {
      // Marks needs at least three entries, and a negative entry leaves that slot empty. Each slot
      // is reset before adding, so ClearMark removes only marks from the latest call.
      for (int i = 0; i < 3; i++)
      {
        RotateMarkArray[i] = null;
        if (Marks[i] >= 0) {
          var mark = new Block3D(this,Marks[i],color,i);
          this.Children.Add(mark);
          RotateMarkArray[i] = mark;
        }
      }
    }

    /// <summary>
    /// 印を全部消す
    /// </summary>
    public void ClearMark() {
      for (int i = 0; i < 3; i++) {
        var mark= RotateMarkArray[i];
        if (mark != null) { this.Children.Remove(mark); }
        RotateMarkArray[i] = null;
      }
    }

    public void SetColorOfAllFaces()
    {
      for (int i = 0; i < 48; i++){
        int color = this.Cube.FaceColor(i);
        int angle= this.Cube.FaceAngle(i);
        // Only faces whose color or angle differs from the model are repainted, and center faces
        // are left alone.
        if (MovableFaceArray[i].CurrentColor != color || MovableFaceArray[i].CurrentAngle != angle) {
          MovableFaceArray[i].ChangeColor(color,angle, false);
        }
      }
    }

    public void SetColorOfAllBlack()
    {
      // All 48 movable faces get color and angle −1, and the six center faces keep their paint.
      for (int i = 0; i < 48; i++) { MovableFaceArray[i].ChangeColor(-1, -1, false); }
    }

    public void SetColorOfAllBlock()
    {
      // Unlike SetColorOfAllFaces, this repaints every face without comparing and includes the six
      // centers. Each center uses its index as color and the model's center slope, and only center
      // 0 gets true as the third argument.
      for (int i = 0; i < 48; i++) {
        int color = this.Cube.FaceColor(i);
        int angle = this.Cube.FaceAngle(i);
        MovableFaceArray[i].ChangeColor(color, angle, false);
      }
      for (int i = 0; i < 6; i++) {
        int angle=this.Cube.GetCenterSlope(i);
        FixedFaceArray[i].ChangeColor(i, angle ,i==0);
      }
    }

    public void ResetAllFaceSlope()
    {
      for (int i = 0; i < 48; i++)
      {
        int color = this.Cube.FaceColor(i);
        // Only the angle goes to 0; the color is re-read from the model, so it is kept.
        if (MovableFaceArray[i].CurrentAngle != 0) {
          MovableFaceArray[i].ChangeColor(color, 0, false);
        }
      }
      for (int i = 0; i < 6; i++) {
        if (FixedFaceArray[i].CurrentAngle != 0) {
          FixedFaceArray[i].ChangeColor(i, 0, i == 0);
        }
      }
      // The model's slopes are reset only after the faces have been repainted.
      Cube.ResetFaceSlope();
    }

    public void SetColorOfCenterFace(int code)
    {
      // Three codes map to each side, so code 7 gives side 2, and that side's center is repainted
      // from the model's slope.
      int side= code / 3;
      int angle = this.Cube.GetCenterSlope(side);
      FixedFaceArray[side].ChangeColor(side, angle, side == 0);
    }

    public void SetMaterial() {
      // Cube.FaceBrush must be at least 4 × 6 and Cube.MarkBrush at least 4 long.
      for (int i = 0; i < 4; i++) {
        for (int j = 0; j < 6; j++) {
          Materials[i][j] = new DiffuseMaterial(Cube.FaceBrush[i][j]);
        }
        MarkFace[i]= new DiffuseMaterial(Cube.MarkBrush[i]);
      }
    }
  }
}
