/*
 * Builds and restores a grid board for a numbered-tile mode, and deals the next single piece or
 * two-piece pair to be placed. On the first run it creates empty cells, links their neighbours,
 * saves the board to panel7.json and then sets a PlayerPrefs flag. Later runs rebuild the same
 * empty cells, load values from that file and redraw them. DrawNewChess offers a pair only when
 * some empty cell has an empty cell beside it, then fills the matching preview slot. A cell's
 * TextMesh holds its state: empty text means an empty cell, and numeric text holds its value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class SevenInitManager : CommonInitManager
{
    /// <summary>
    /// Set in Awake so other scripts can reach this manager; if more than one instance wakes, the
    /// last one wins.
    /// </summary>
    public static SevenInitManager Instance;
    public GameObject Prefab;
    public GameObject[] NewChessArray;
    public Image Rotate;
    /// <summary>
    /// Atlas sprites are loaded once in Awake, before Start builds the board, and are looked up by
    /// number for values below 7.
    /// </summary>
    private Sprite[] mSprites;
    private const float StartX = -3.46f;
    private const float StartY = 1.97f;
    private const float CellSpacing = 2f;
    /// <summary>
    /// Tint for empty cells, applied when a cell is created and whenever RefreshCellView sees empty
    /// text. Because the field is public, a value set in the inspector replaces this default.
    /// </summary>
    public Color EmpColor = new Color(0.4862745f, 0.7019608f, 0.7294118f, 1f);
    /// <summary>
    /// Distance between neighbouring cells on both axes; CreateCell multiplies it by the grid
    /// index.
    /// </summary>
    public float Delta = 1.74f;

    private void Awake()
    {
        Instance = this;
        mSprites = Resources.LoadAll<Sprite>("Sprites/MyAtlas/Chessatlas");
    }
    private void Start()
    {
        // The board must exist before DrawNewChess, which scans cells for empty neighbours, and
        // before the button checks read ChessArray.
        InitBoard();
        DrawNewChess(2);
        TextFontScaler.UpdateButtonInteractable("ModeSevenSccior", SevenUIManager.Instance.ScciorBtn, ChessArray);
        TextFontScaler.UpdateButtonInteractable("ModeSevenFreash", SevenUIManager.Instance.FreashBtn, ChessArray);
    }
    private void Update()
    {
        // While the pair preview is shown, the indicator turns 2 degrees clockwise each frame, so
        // its speed follows the frame rate. When it is hidden, its rotation is reset so it
        // reappears upright.
        if (Rotate.gameObject.activeInHierarchy)
        {
            Rotate.transform.Rotate(0, 0, -2);
        }
        else
        {
            Rotate.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }
    private void InitBoard()
    {
        // GetInt returns 0 for a missing key, so the first run takes this branch and builds a
        // fresh empty board.
        if (PlayerPrefs.GetInt("ModeSevenInit") != 1)
        {
            for (var h = 0; h < ChessArray.GetLength(0); h++)
            {
                for (var i = 0; i < ChessArray.GetLength(1); i++)
                {
                    CreateCell(h, i);
                }
            }
            CollectAllNeighbors();
            // The empty board is saved before the flag is set, so later runs have a file to load.
            ChessSaveStorage.SaveBoard(ChessArray, "panel7.json");
            GameProgress.GetInstance().IsReady = true;
            PlayerPrefs.SetInt("ModeSevenInit", 1);
        }
        else
        {
            for (var h = 0; h < ChessArray.GetLength(0); h++)
            {
                for (var i = 0; i < ChessArray.GetLength(1); i++)
                {
                    CreateCell(h, i);
                }
            }
            CollectAllNeighbors();
            // Cells are recreated empty first and LoadBoard then fills their data from the file;
            // ApplySavedNumbers turns that data into visible text and sprites.
            ChessSaveStorage.LoadBoard("panel7.json", ChessArray, mSprites);
            ApplySavedNumbers();
            GameProgress.GetInstance().IsReady = true;
        }
    }
    private void CreateCell(int x, int y)
    {
        // Grid index x moves right and y moves down from (StartX, StartY); with Delta 1.74, cell
        // (2,1) sits at (0.02, 0.23). SetParent with worldPositionStays false keeps these values
        // as local coordinates under this object.
        GameObject go = Instantiate(Prefab, new Vector3(StartX + Delta * x, StartY - Delta * y, Prefab.transform.position.z), Quaternion.identity);
        go.transform.SetParent(this.transform, false);
        go.transform.name = x + "," + y;
        go.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        ChessArray[x, y] = go;
        // Empty text is what HasEmptyCell, HasEmptyNeighbor and RefreshCellView treat as an empty
        // cell.
        ChessArray[x, y].GetComponentInChildren<TextMesh>().text = null;
        ChessArray[x, y].GetComponentInChildren<SpriteRenderer>().sprite = null;
        ChessArray[x, y].GetComponentInChildren<SpriteRenderer>().color = EmpColor;
        ChessArray[x, y].GetComponentInChildren<TextMesh>().fontSize = GetFontSize();
    }
    /// <summary>
    /// Only cells whose Chess.RealNum is non-zero are drawn; cells with zero keep the empty look
    /// CreateCell gave them. The sprite colour is set to white here because RefreshCellView sets
    /// colour only for empty cells.
    /// </summary>
    private void ApplySavedNumbers()
    {
        for (var h = 0; h < ChessArray.GetLength(0); h++)
        {
            for (var i = 0; i < ChessArray.GetLength(1); i++)
            {
                if (ChessArray[h, i].GetComponent<Chess>().RealNum != 0)
                {
                    ChessArray[h, i].GetComponentInChildren<TextMesh>().text = ChessArray[h, i].GetComponent<Chess>().RealNum.ToString();
                    ChessArray[h, i].GetComponentInChildren<SpriteRenderer>().color = Color.white;
                    RefreshCellView(ChessArray[h, i]);
                }
            }
        }
    }
    /// <summary>
    /// If an adjacent pair of empty cells exists, a roll of 0–48 out of 0–99 (49 percent) gives a
    /// single piece and 49–99 (51 percent) gives a pair; otherwise a single piece is forced. The
    /// choice is stored in GameProgress.FreshState before the preview is filled. maxNumber caps the
    /// values dealt; Start passes 2.
    /// </summary>
    public void DrawNewChess(int maxNumber)
    {

        if (HasEmptyCell())
        {
            int  roll = Random.Range(0, 100);
            
            if (roll >=0 && roll <= 48)
            {
                GameProgress.GetInstance().FreshState = GameProgress.ModeSevenFreashCount.One;
                ShowNewChess(GameProgress.GetInstance().FreshState, maxNumber);
            }
            else
            {
                GameProgress.GetInstance().FreshState = GameProgress.ModeSevenFreashCount.Two;
                ShowNewChess(GameProgress.GetInstance().FreshState, maxNumber);
            }
        }
        else
        {
            GameProgress.GetInstance().FreshState = GameProgress.ModeSevenFreashCount.One;
            ShowNewChess(GameProgress.GetInstance().FreshState, maxNumber);
        }
    }
    /// <summary>
    /// Returns true as soon as one empty cell has an empty cell directly left, right, above or
    /// below it, which means a pair could be placed. Each check rescans the whole array, so the
    /// cost grows with the square of the cell count.
    /// </summary>
    public bool HasEmptyCell()
    {
        for (var h = 0; h < ChessArray.GetLength(0); h++)
        {
            for (var i = 0; i < ChessArray.GetLength(1); i++)
            {
                if (string.IsNullOrEmpty(ChessArray[h, i].GetComponentInChildren<TextMesh>().text))
                {
                    if (HasEmptyNeighbor(ChessArray[h, i], h, i))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Scans every cell and skips the one at the same world position as cell. A match must share a
    /// row or column with (cellX, cellY) and differ by at most 1 in the other index, so diagonal
    /// cells never count. Example: for (2,3), cells (1,3), (3,3), (2,2) and (2,4) are checked for
    /// empty text.
    /// </summary>
    private bool HasEmptyNeighbor(GameObject cell, int cellX, int cellY)
    {
        for (var h = 0; h < ChessArray.GetLength(0); h++)
        {
            for (var i = 0; i < ChessArray.GetLength(1); i++)
            {
                if (ChessArray[h, i].transform.position != cell.transform.position)
                {
                    if (Mathf.Abs(h - cellX) <= 1 && cellY == i)
                    {
                        if (string.IsNullOrEmpty(ChessArray[h, i].GetComponentInChildren<TextMesh>().text))
                        {
                            return true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (Mathf.Abs(i - cellY) <= 1 && h == cellX && string.IsNullOrEmpty(ChessArray[h, i].GetComponentInChildren<TextMesh>().text))
                    {
                        return true;
                    }
                    else
                    {
                        continue;
                    }
                }

            }
        }
        return false;
    }

    private void ShowNewChess(GameProgress.ModeSevenFreashCount count, int maxNumber)
    {
        // GetComponentInChildren skips inactive objects by default, so the slot is activated
        // before the fill methods look up its children. The rotate indicator is shown only for the
        // pair.
        SwitchNewChessSlots(count);
        switch (count)
        {
            case GameProgress.ModeSevenFreashCount.One:
                FillSingleNewChess(maxNumber);
                Rotate.gameObject.SetActive(false);
                break;
            case GameProgress.ModeSevenFreashCount.Two:
                Rotate.gameObject.SetActive(true);
                FillDoubleNewChess(maxNumber);
                break;
        }
    }
    /// <summary>
    /// Slot 0 holds the single preview and slot 1 holds the pair; one of them is left active, and
    /// SetActive is called only when the state actually changes.
    /// </summary>
    private void SwitchNewChessSlots(GameProgress.ModeSevenFreashCount count)
    {
        if (count == GameProgress.ModeSevenFreashCount.One)
        {
            if (!NewChessArray[0].activeInHierarchy)
            {
                NewChessArray[0].SetActive(true);
            }
            if (NewChessArray[1].activeInHierarchy)
            {
                NewChessArray[1].SetActive(false);
            }
        }
        else if (count == GameProgress.ModeSevenFreashCount.Two)
        {
            if (NewChessArray[0].activeInHierarchy)
            {
                NewChessArray[0].SetActive(false);
            }
            if (!NewChessArray[1].activeInHierarchy)
            {
                NewChessArray[1].SetActive(true);
            }

        }
    }
    private void FillSingleNewChess(int maxNumber)
    {
        // Random.Range with int arguments excludes the upper bound, hence the +1: maxNumber 2
        // gives 1 or 2.
        int subA = Random.Range(1, maxNumber + 1);
        NewChessArray[0].GetComponentInChildren<TextMesh>().text = subA.ToString();
        NewChessArray[0].GetComponentInChildren<TextMesh>().fontSize = GetFontSize();
        // Values 1–6 have their own atlas sprite; 7 and above share the y background sprite.
        if (subA < 7)
        {
            NewChessArray[0].GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(mSprites, subA);
        }
        else
        {
            NewChessArray[0].GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/BG/y");
        }
    }
    private void FillDoubleNewChess(int maxNumber)
    {
        // Two different values need at least two choices, so a cap of 1 is raised to 2.
        if (maxNumber == 1)
        {
            maxNumber = 2;
        }
        int subOne = Random.Range(1, maxNumber + 1);
        // Child 0 of the pair slot shows the first value and child 1 shows the second.
        NewChessArray[1].transform.GetChild(0).GetComponentInChildren<TextMesh>().text = subOne.ToString();
        NewChessArray[1].transform.GetChild(0).GetComponentInChildren<TextMesh>().fontSize = GetFontSize();
        if (subOne <= 6)
        {
            NewChessArray[1].transform.GetChild(0).GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(mSprites, subOne);
        }
        else
        {
            NewChessArray[1].transform.GetChild(0).GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/BG/y");
        }
        // Lists every value from 1 to maxNumber except subOne, so the second piece always differs
        // from the first. Example: maxNumber 3 and subOne 2 give [1, 3].
        List<int> subList = new List<int>();
        for (int p = 1; p < maxNumber + 1; p++)
        {
            if (p != subOne && subList.IndexOf(p) == -1)
            {
                subList.Add(p);
            }
        }
        // This is an index into subList, not a value; the exclusive upper bound keeps it inside
        // the list.
        int subTwo = Random.Range(0, subList.Count);
        NewChessArray[1].transform.GetChild(1).GetComponentInChildren<TextMesh>().text = subList[subTwo].ToString();
        NewChessArray[1].transform.GetChild(1).GetComponentInChildren<TextMesh>().fontSize = GetFontSize();
        if (subList[subTwo] <= 6)
        {
            NewChessArray[1].transform.GetChild(1).GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(mSprites, subList[subTwo]);
        }
        else
        {
            NewChessArray[1].transform.GetChild(1).GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/BG/y");
        }
    }
    /// <summary>
    /// Called in both InitBoard branches only after every cell has been created, so each Chess can
    /// look up its neighbours in a filled array.
    /// </summary>
    private void CollectAllNeighbors()
    {
        for (var h = 0; h < ChessArray.GetLength(0); h++)
        {
            for (var i = 0; i < ChessArray.GetLength(1); i++)
            {
                ChessArray[h, i].GetComponent<Chess>().CollectNeighbors(true, ChessArray);
            }
        }
    }
    /// <summary>
    /// Redraws one cell from its text. A number below 7 gets its atlas sprite and higher numbers
    /// get the shared y sprite, both with white text. int.Parse needs the text to be a plain
    /// integer, as the values written by this class are. Empty text restores the empty tint and
    /// clears the sprite.
    /// </summary>
    public void RefreshCellView(GameObject cell)
    {
        if (!string.IsNullOrEmpty(cell.GetComponentInChildren<TextMesh>().text))
        {
            int num = int.Parse(cell.GetComponentInChildren<TextMesh>().text);
            if (num < 7)
            {
                cell.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(mSprites, num);
                cell.GetComponentInChildren<TextMesh>().color = Color.white;
            }
            else
            {
                cell.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/BG/y");
                cell.GetComponentInChildren<TextMesh>().color = Color.white;
            }
        }
        else
        {
            cell.GetComponentInChildren<SpriteRenderer>().color = EmpColor;
            cell.GetComponentInChildren<SpriteRenderer>().sprite = null;
        }
    }
    /// <summary>
    /// Returns a fixed size of 120 for all cells and preview pieces.
    /// </summary>
    public int GetFontSize()
    {
        var scale = CalbeTor.AdBridge.instance.GetScreenScale();
        var initFontSize = 120;
        return initFontSize;
    }
}
