namespace Cubicpuzzle {
  /// <summary>
  /// 各スキャン終盤で、どちらの色の方向に回転するか判断する際に取得される端のブロック
  /// </summary>
  public class EdgeBlock {

    /// <summary>
    /// 端のブロック
    /// </summary>
    public int FaceNo1 { get; private set; }

    /// <summary>
    /// 端のブロック
    /// </summary>
    public int FaceNo2 { get; private set; }

    /// <summary>
    /// FaceNo1の色
    /// </summary>
    public int FaceColor1 { get; private set; }

    /// <summary>
    /// FaceNo2の色
    /// </summary>
    public int FaceColor2 { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="faceNo1">端のブロック</param>
    /// <param name="faceNo2">端のブロック</param>
    public EdgeBlock ( int faceNo1, int faceNo2) {
      FaceNo1 = faceNo1;
      FaceNo2 = faceNo2;
      // Each face colour owns eight consecutive FaceNo values, so FaceNo 19 has colour 2.
      FaceColor1 = FaceNo1 / 8;
      FaceColor2 = FaceNo2 / 8;
    }
  }
}
