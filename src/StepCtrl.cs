/*
 * Converts a step sequence written relative to the faces into concrete face-turn codes, one
 * sequence for each of four orientations around the up face.
 */
namespace Cubicpuzzle
	{
	/// <summary>
	/// 回転手順の制御
	/// </summary>
	public class StepCtrl
		{
		/// <summary>
		/// 上面色Id
		/// </summary>
		public int UpFaceColor{ get; private set; }

		/// <summary>
		/// 面の回転情報
		///   外側配列の添え字は、上面を軸とした向き(0～3)
		///   内側配列は該当する向きでの回転手順(面番号×3+回転の種類)
		/// </summary>
		public int[][] StepsArray { get; private set; }

		public int[] Steps( int index ) => StepsArray[index];
		public StepCtrl(int upFaceColor, params int[] relativeSteps)
			{
			UpFaceColor  = upFaceColor;
			int rotatedX = UpFaceColor == 0 ? 0 : 4;
			StepsArray   = new int[4][];
			for (int j = 0; j < 4; j++)
				{
				int[] relative = Cube.RelativeToColor[ rotatedX + j ];
				StepsArray[j] = new int[relativeSteps.Length];
				for (int i = 0; i < relativeSteps.Length; i++)
					{
					var rel = relativeSteps[i];
					// Each step is face*3 plus turn kind; only the face is mapped through the
					// orientation table. For example, step 7 is face 2, kind 1, and if relative[2]
					// is 5 it becomes 16.
					StepsArray[j][i] = 3 * ( relative[ rel / 3 ] ) + rel % 3;
					}
				}
			}
		}
	}
