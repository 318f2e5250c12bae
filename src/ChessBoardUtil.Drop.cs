/*
 * Animates each board piece falling into place with DOTween, then saves the board and opens input
 * once the last one lands. DropDown schedules one delayed tween per cell, and GetDelay staggers
 * the starts by column and row so the pieces land in a cascade. FindChessOnArray maps a world
 * position to a flattened cell index.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class ChessBoardUtil
{
    /// <summary>
    /// 下落
    /// </summary>
    /// <param name="chessArray">数据矩阵</param>
    /// <param name="i">下标i</param>
    /// <param name="j">下标j</param>
    /// <param name="file">文件路径</param>
    /// <param name="key">储存key</param>
    private static void DropDown(GameObject[,] chessArray, int i, int j, string file, string key, GameObject ctrlManager)
    {

        // Each piece falls j row spacings from where it stands, so row 0 does not move; the
        // duration is a fixed 0.65 s, so the landing order follows the delay alone.
        var tween = chessArray[i, j].transform.DOMoveY(chessArray[i, j].transform.position.y - CommonInitManager.RowSpace * j, 0.65f).SetEase(Ease.Linear).
            SetDelay(GetDelay(i, j));
        tween.onComplete = () =>//下落完成事件
        {
            // Sets z to 0 and clears rotation so every landed piece sits flat on one plane.
            chessArray[i, j].transform.position = new Vector3(chessArray[i, j].transform.position.x, chessArray[i, j].transform.position.y, 0);
            chessArray[i, j].transform.rotation = Quaternion.Euler(Vector3.zero);
            // On a 5-column board the checked cell i=4, j=0 has the largest delay (0.8 + 0.2 = 1.0
            // s), so its tween finishes last and its completion does the one-time save.
            if (i == chessArray.GetLength(0) - 1 && j == 0)//判断最后一个坐标
            {
                PlayerPrefs.SetInt(key, 1);
                ChessSaveStorage.SaveBoard(chessArray, file);
                GameProgress.GetInstance().IsReady = true;
                if (ctrlManager!=null)
                {
                    ctrlManager.GetComponent<BoxCollider2D>().enabled = true;

                }
            }
        };

    }
    /// <summary>
    /// 和坐标相关的延时方法；
    /// </summary>
    /// <param name="i"></param>
    /// <param name="j"></param>
    /// <returns></returns>
    private static float GetDelay(int i, int j)
    {
        float da = 0;
        float db = 0;
        // Column i adds 0.2 s per step and row j adds 0.05 s per step downward; e.g. i=2, j=1
        // gives 0.4 + 0.15 = 0.55 s. Indices outside 0–4 add nothing.
        switch (i)
        {
            case 0:
                da = 0;
                break;
            case 1:
                da = 0.2f;
                break;
            case 2:
                da = 0.4f;
                break;
            case 3:
                da = 0.6f;
                break;
            case 4:
                da = 0.8f;
                break;
            default:
                break;
        }
        switch (j)
        {
            case 4:
                db = 0.0f;
                break;
            case 3:
                db = 0.05f;
                break;
            case 2:
                db = 0.1f;
                break;
            case 1:
                db = 0.15f;
                break;
            case 0:
                db = 0.2f;
                break;
            default:
                break;
        }
        return da + db;
    }



    /// <summary>
    /// 寻找棋盘上某个位置的棋子
    /// </summary>
    /// <param name="pos">棋盘上的位置</param>
    /// <param name="chessArray">棋子矩阵数组</param>
    /// <returns></returns>
    private static int FindChessOnArray(Vector3 pos, GameObject[,] chessArray)
    {
        // Yields i * columns + j for a piece within 1 unit in both x and y, or -1 if none; the
        // scan never stops early, so the last match wins. Every cell must hold an object.
        int index = -1;
        for (int i = 0; i < chessArray.GetLength(0); i++)
        {
            for (int j = 0; j < chessArray.GetLength(1); j++)
            {
                Vector3 itemPos = chessArray[i, j].transform.position;
                if (Mathf.Abs(pos.x - itemPos.x) < 1 && Mathf.Abs(pos.y - itemPos.y) < 1)
                {
                    index = i * chessArray.GetLength(1) + j;
                }

            }
        }
        return index;
    }



}
