/*
 * Board layout constants and a shared 5x5 grid of pieces for derived init managers. A cell's
 * position is Start plus its index times the spacing.
 */
using UnityEngine;

public class CommonInitManager : MonoBehaviour {

    public const float PrefabScale = 1.5f;

    public const float ColSpace = 2.1f;
    public const float RowSpace = 2.1f;

    public const float Start_x = -4.2f;
    public const float Start_y = 2.2f;

    public const float ChessLength = 4f;

    public GameObject[,] ChessArray = new GameObject[5,5];

    
    public readonly float[] StartMoveZ = new float[5] { -0f, -0.1f, -0.2f, -0.3f, -0.4f };//棋盘的Z位置
}
