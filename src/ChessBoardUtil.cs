/*
 * Helpers for a 2D grid of piece GameObjects: starting the drop animation, placing pieces into the
 * grid, finding a piece by world position, loading a prefab from an asset bundle, and saving a
 * screenshot. AnimateBoardDrop hands each cell to DropDown, whose tweens keep running on their own
 * after it returns.
 */
using DG.Tweening;
using System.IO;
using UnityEngine;

public partial class ChessBoardUtil
{
   

    /// <summary>
    /// 重力系统，棋子下落
    /// </summary>
    public static void AnimateBoardDrop(GameObject[,] chessArray, string filename, string key, GameObject ctrlManager)
    {
        for (int i = 0; i < chessArray.GetLength(0); i++)
        {
            // Rows are visited from the top index down, but each tween's start time comes from its
            // delay, not from this order.
            for (int j = chessArray.GetLength(1) - 1; j > -1; j--)
            {
                DropDown(chessArray, i, j, filename, key, ctrlManager);
            }
        }
    }
    /// <summary>
    /// 设置棋子的父对象为所选对象
    /// </summary>
    /// <param name="x">下标x</param>
    /// <param name="y">下标y</param>
    /// <param name="arr">二维数组</param>
    /// <param name="chess">棋子</param>
    /// <param name="parentObject">被选择的父对象</param>
    public static void SetupPiece(int x, int y, GameObject[,] arr, GameObject chess, Transform parentObject)
    {
        // Passing false keeps the piece's local position, rotation and scale relative to the new
        // parent.
        chess.transform.SetParent(parentObject, false);
        chess.transform.name = x + "," + y;
        // Clears the child text and sprite so the piece starts blank; the grid cell is overwritten
        // without checking what it held.
        chess.GetComponentInChildren<TextMesh>().text = null;
        chess.GetComponentInChildren<SpriteRenderer>().sprite = null;
        arr[x, y] = chess;
    }

    /// <summary>
    /// 寻找棋盘上某个位置的棋子
    /// </summary>
    /// <param name="pos">棋盘上的位置</param>
    /// <param name="chessArray">棋子矩阵数组</param>
    /// <returns></returns>
    public static GameObject GetPieceAt(Vector3 pos, GameObject[,] chessArray)
    {
        return FindPieceByPosition(pos, chessArray);
    }

    /// <summary>
    /// Uses the same 1-unit window as FindChessOnArray, but returns the first match in scan order,
    /// or null when nothing is close.
    /// </summary>
    private static GameObject FindPieceByPosition(Vector3 pos, GameObject[,] chessArray)
    {
        for (int i = 0; i < chessArray.GetLength(0); i++)
        {
            for (int j = 0; j < chessArray.GetLength(1); j++)
            {
                Vector3 itemPos = chessArray[i, j].transform.position;
                if (Mathf.Abs(pos.x - itemPos.x) < 1 && Mathf.Abs(pos.y - itemPos.y) < 1)
                {
                    return chessArray[i, j];
                }

            }
        }
        return null;
    }


    /// <summary>
    /// 预加载对象
    /// </summary>
    public static GameObject LoadPrefabFromBundle(string url, string name)
    {
        string path = AssetBundlePaths.GetAssetBundlePath(url);//获得asset bundle的路径
        // The bundle is unloaded once the prefab is taken, so the same bundle loads again later.
        AssetBundle bundle = AssetBundle.LoadFromFile(path);//加载
        GameObject prefab = bundle.LoadAsset<GameObject>(name);
        // Unload(false) releases the bundle while the prefab already taken from it stays usable.
        bundle.Unload(false);
        if (prefab != null)
        {
            Debug.Log("--asset load not null");
        }
        else
        {
            Debug.Log("--asset load null");

        }
        return prefab;
    }

    public static void CaptureScreenshotOnce()
    {
        // Tries the names 0.PNG to 41.PNG and captures to the first one with no existing file;
        // once all 42 exist, nothing is captured.
        int[] arr = new int[42];
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = i;
        }
        for (int i = 0; i < arr.Length; i++)
        {
            if (!File.Exists(arr[i] + ".PNG"))
            {
                ScreenCapture.CaptureScreenshot(arr[i] + ".PNG");
                Debug.Log("Capute one");
                break;
            }

        }
    }

}
