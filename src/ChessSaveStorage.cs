/*
 * Saves a two-dimensional board of piece GameObjects as UTF-8 JSON under
 * Application.persistentDataPath and later copies the saved values back onto an existing board.
 * SaveBoard flattens the board row by row into a ChessSave array, and LoadBoard reads it back with
 * the same index formula. A save therefore only lines up with a board of the same dimensions.
 * Empty cells are stored as a null number with sprite 0. In MergeSeven mode, values above 6 also
 * keep sprite 0.
 */
using UnityEngine;

public class ChessSaveStorage
{
    public ChessSaveStorage() { }

    public static void WriteFile(string fileName, byte[] data)
    {
        // Path.Combine joins the file name onto the persistent data folder. WriteAllBytes creates
        // the file or overwrites an existing one.
        string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);

        System.IO.File.WriteAllBytes(path, data);
    }

    public static byte[] ReadFile(string fileName)
    {
        try
        {
            string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);

            return System.IO.File.ReadAllBytes(path);
        }
        catch (System.Exception e)
        {
            // Any read failure, such as a missing file, is rethrown as ArgumentException carrying
            // only the message, so callers catch one exception type but lose the original type and
            // stack.
            throw new System.ArgumentException(e.Message);
        }
    }

    public static void SaveBoard(GameObject[,] board, string fileName)
    {
        // Flat, row-major index: on a board with 3 columns, cell (1,2) goes to slot 1*3+2 = 5.
        ChessSave[] chessArr = new ChessSave[board.GetLength(0) * board.GetLength(1)];

        for (int i = 0; i < board.GetLength(0); i++)
        {
            for (int j = 0; j < board.GetLength(1); j++)
            {
                chessArr[i * board.GetLength(1) + j] = new ChessSave();

                // A cell counts as occupied only when its child SpriteRenderer has a sprite
                // assigned.
                if (board[i, j].GetComponentInChildren<SpriteRenderer>().sprite != null)
                {
                    chessArr[i * board.GetLength(1) + j].ChessNumber = board[i, j].GetComponent<Chess>().RealNum.ToString();

                    if (GameProgress.GetInstance().CurrentMode != GameProgress.Mode.MergeSeven)
                    {
                        chessArr[i * board.GetLength(1) + j].chessSpriteNum = board[i, j].GetComponent<Chess>().SpriteNumber;

                    }
                    else
                    {
                        if (board[i, j].GetComponent<Chess>().RealNum <= 6)
                        {
                            chessArr[i * board.GetLength(1) + j].chessSpriteNum = board[i, j].GetComponent<Chess>().SpriteNumber;
                        }
                        else
                        {
                            // In MergeSeven mode, a value of 7 or more is saved with sprite number
                            // 0 rather than its own sprite.
                            chessArr[i * board.GetLength(1) + j].chessSpriteNum = 0;
                        }
                    }

                }
                else
                {
                    chessArr[i * board.GetLength(1) + j].ChessNumber = null;
                    chessArr[i * board.GetLength(1) + j].chessSpriteNum = 0;
                }
            }
        }

        // Pretty-printed JSON, wrapped by JsonArrayHelper under an Items field.
        string json = JsonArrayHelper.ToJson(chessArr, true);

        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);

        WriteFile(fileName, bytes);
    }

    public static void LoadBoard(string fileName, GameObject[,] board, Sprite[] sprites)
    {
        string json = System.Text.Encoding.UTF8.GetString(ReadFile(fileName));

        // The saved array needs at least rows*cols entries, indexed the same way SaveBoard wrote
        // them.
        ChessSave[] savedChess = JsonArrayHelper.FromJson<ChessSave>(json);

        for (int i = 0; i < board.GetLength(0); i++)
        {
            for (int j = 0; j < board.GetLength(1); j++)
            {
                // A null or empty number marks an empty cell, which is reset to value 0 and sprite
                // 0.
                if (string.IsNullOrEmpty(savedChess[i * board.GetLength(1) + j].ChessNumber))
                {
                    board[i, j].GetComponent<Chess>().RealNum = 0;
                    board[i, j].GetComponent<Chess>().SpriteNumber = 0;
                }
                else
                {
                    if (GameProgress.GetInstance().CurrentMode != GameProgress.Mode.MergeSeven)
                    {
                        // int.Parse throws FormatException if the stored number is not an integer
                        // string.
                        board[i, j].GetComponent<Chess>().RealNum = int.Parse(savedChess[i * board.GetLength(1) + j].ChessNumber);
                        board[i, j].GetComponent<Chess>().SpriteNumber = savedChess[i * board.GetLength(1) + j].chessSpriteNum;
                    }
                    else
                    {
                        board[i, j].GetComponent<Chess>().RealNum = int.Parse(savedChess[i * board.GetLength(1) + j].ChessNumber);
                        if (board[i, j].GetComponent<Chess>().RealNum <= 6)
                        {
                            board[i, j].GetComponent<Chess>().SpriteNumber = savedChess[i * board.GetLength(1) + j].chessSpriteNum;

                        }
                        else
                        {
                            board[i, j].GetComponent<Chess>().SpriteNumber = 0;
                        }
                    }
                }
            }
        }
    }
}
