/*
 * Builds the board for a mode that starts with three numbered tiles, either fresh with a grow-in
 * animation or restored from panel3.json. The PlayerPrefs flag SaveModel3Panel picks the path and
 * is read again by CreateCell and RevealCell, so its value at each call changes what they do. On a
 * fresh board, three distinct cells get random values from 1 to 3, and the board is saved and its
 * largest number recorded before the flag is set. On a restored board every cell is redrawn from
 * its stored value. GameProgress.IsReady is set 0.4 seconds after Start.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
public class ThreeInitManager : CommonInitManager
{
    /// <summary>
    /// Set in Awake so other scripts can reach this manager.
    /// </summary>
    public static ThreeInitManager Instance;
    public GameObject Prefab;
    private Sprite[] mSprites;
    /// <summary>
    /// Tint for empty cells; because the field is public, a value set in the inspector replaces
    /// this default.
    /// </summary>
    public Color EmptyColor = new Color(0.4862745f, 0.7019608f, 0.7294118f);
    /// <summary>
    /// Text colour given to empty cells when a saved board is redrawn.
    /// </summary>
    private Color emptyTextColor = new Color(255f, 255f, 255f, 1f);

    private void Awake()
    {
        Instance = this;
        mSprites = Resources.LoadAll<Sprite>("Sprites/MyAtlas/Chessatlas");
        // The board is built in Awake, which runs before any Start of objects loaded with the
        // scene, so Start here and elsewhere finds ChessArray filled.
        InitBoard();
    }
    // Use this for initialization
    void Start()
    {
        TextFontScaler.UpdateButtonInteractable("Model3PutoffCount", ThreeUIManager.Instance.ScciorBtn, ChessArray);
        TextFontScaler.UpdateButtonInteractable("Model3FreashCount", ThreeUIManager.Instance.FreashBtn, ChessArray);
        // Invoke finds the method by its name, so renaming CanPress breaks this call. The 0.4
        // second delay outlasts the 0.15 second grow-in tween.
        Invoke("CanPress", 0.4f);
    }

    private void InitBoard()
    {
        // GetInt returns 0 when the key is missing, so a first run builds a fresh board here.
        if (PlayerPrefs.GetInt("SaveModel3Panel") != 1)
        {

            for (var h = 0; h < ChessArray.GetLength(0); h++)
            {
                for (var i = 0; i < ChessArray.GetLength(1); i++)
                {
                    CreateCell(h, i);
                }
            }
            // Placement must happen while the flag is still unset, because RevealCell deals random
            // values only in that state.
            PlaceInitialChess();
            ChessSaveStorage.SaveBoard(ChessArray, "panel3.json");

            ThreeUIManager.Instance.RecordMaxChessNumber(ChessArray, "Model3MaxNum");
            // Setting the flag after the steps above keeps CreateCell and RevealCell on their
            // first-run behaviour for all of them.
            PlayerPrefs.SetInt("SaveModel3Panel", 1);
            // Cells were created at zero scale; this grows each one to full size.
            PlayAppearAnimation();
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
            // Because the flag is set, cells were created at full scale; they are filled from the
            // file and RevealCell then draws each one from its RealNum.
            ChessSaveStorage.LoadBoard("panel3.json", ChessArray, mSprites);
            for (var i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (var j = 0; j < ChessArray.GetLength(1); j++)
                {
                    RevealCell(ChessArray[i, j]);
                }
            }
        }

    }
    private void CreateCell(int x, int y)
    {
        // Start_x, Start_y, ColSpace and RowSpace come from the base class; x steps right and y
        // steps down.
        GameObject go = Instantiate(Prefab, new Vector3(Start_x + ColSpace * x, Start_y - RowSpace * y, Prefab.transform.position.z), Quaternion.identity);
        go.transform.SetParent(this.transform, false);
        go.transform.name = x + "," + y;
        go.GetComponentInChildren<TextMesh>().text = null;
        go.GetComponentInChildren<SpriteRenderer>().sprite = null;
        go.GetComponentInChildren<SpriteRenderer>().color = EmptyColor;
        // First-run cells start at zero scale so PlayAppearAnimation can grow them; restored cells
        // appear at full size.
        if (
            PlayerPrefs.GetInt("SaveModel3Panel") != 1)
        {
            go.transform.localScale = Vector3.zero;
            go.GetComponentInChildren<SpriteRenderer>().color = EmptyColor;
        }
        else
        {
            go.transform.localScale = Vector3.one;
        }
        ChessArray[x, y] = go;
    }
    private void PlaceInitialChess()
    {
        // Draws indices from 0 to 24 (the upper bound is excluded) and rejects repeats until three
        // distinct cells are chosen.
        List<int> subThreeChess = new List<int>();
        while (subThreeChess.Count < 3)
        {
            int x = UnityEngine.Random.Range(0, 25);

            if (!subThreeChess.Contains(x))
            {
                subThreeChess.Add(x);
            }
        }
        for (int i = 0; i < subThreeChess.Count; i++)
        {
            PlaceChessAt(subThreeChess[i]);
        }
    }
    /// <summary>
    /// Maps a flat index to a cell in row-major order, index = i × columns + j; with 5 columns,
    /// index 7 is cell [1, 2]. It scans the whole array to find the match.
    /// </summary>
    private void PlaceChessAt(int cellIndex)
    {
        for (int i = 0; i < ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < ChessArray.GetLength(1); j++)
            {
                if ((i * ChessArray.GetLength(1) + j) == cellIndex)
                {
                    RevealCell(ChessArray[i, j]);
                }
            }
        }
    }
    private void PlayAppearAnimation()
    {
        for (var h = 0; h < ChessArray.GetLength(0); h++)
        {
            for (var i = 0; i < ChessArray.GetLength(1); i++)
            {
                ScaleCellIn(ChessArray[h, i]);
            }
        }
    }
    public void ScaleCellIn(GameObject cell)
    {
        // DOTween scales the cell to full size over 0.15 seconds.
        cell.transform.DOScale(Vector3.one, 0.15f);
    }
    /// <summary>
    /// Works in two modes chosen by the flag. Before the flag is set, only empty cells (RealNum 0)
    /// are filled: they get a random 1–3 with ShowNum copied from it. Values 1 and 2 use sprite 11
    /// with blue or black text, and 3 uses sprite 1 with white text. After the flag is set, the
    /// cell is redrawn from its stored RealNum without changing that value.
    /// </summary>
    public void RevealCell(GameObject cell)
    {
        if (
            PlayerPrefs.GetInt("SaveModel3Panel") != 1)
        {
            if (cell.GetComponent<Chess>().RealNum == 0)
            {
                // The upper bound is excluded, so the value is 1, 2 or 3.
                cell.GetComponent<Chess>().RealNum = UnityEngine.Random.Range(1, 4);
                cell.GetComponent<Chess>().ShowNum = cell.GetComponent<Chess>().RealNum;
                TextFontScaler.UpdateChessNumberLabel(cell);
                switch (cell.GetComponent<Chess>().RealNum)
                {
                    case 1:
                        cell.GetComponent<Chess>().SpriteNumber = 11;
                        cell.GetComponentInChildren<TextMesh>().text = cell.GetComponent<Chess>().ShowNum.ToString();
                        cell.GetComponentInChildren<TextMesh>().color = new Color(0.29f, 0.52f, 0.70f, 1f);

                        cell.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(mSprites, cell.GetComponent<Chess>().SpriteNumber);
                        cell.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                        break;
                    case 2:
                        cell.GetComponent<Chess>().SpriteNumber = 11;
                        cell.GetComponentInChildren<TextMesh>().text = cell.GetComponent<Chess>().ShowNum.ToString();
                        cell.GetComponentInChildren<TextMesh>().color = Color.black;

                        cell.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(mSprites, cell.GetComponent<Chess>().SpriteNumber);
                        cell.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                        break;
                    case 3:
                        cell.GetComponent<Chess>().SpriteNumber = 1;
                        cell.GetComponentInChildren<TextMesh>().text = cell.GetComponent<Chess>().ShowNum.ToString();
                        cell.GetComponentInChildren<TextMesh>().color = Color.white;

                        cell.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(mSprites, cell.GetComponent<Chess>().SpriteNumber);
                        cell.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                        break;
                }
            }
        }
        else
        {
            if (cell.GetComponent<Chess>().RealNum == 0)
            {
                // A zero value marks an empty cell: empty tint, no sprite and no text.
                cell.GetComponentInChildren<SpriteRenderer>().color = EmptyColor;
                cell.GetComponentInChildren<SpriteRenderer>().sprite = null;
                cell.GetComponentInChildren<TextMesh>().color = emptyTextColor;
                cell.GetComponentInChildren<TextMesh>().text = null;
            }
            else
            {
                // Sprite for values of 3 and above: (int)(log2(RealNum / 3, integer division) +
                // 1), taken modulo 10. Examples: 3 gives 1, 6 gives 2, 9 gives 2, 12 gives 3.
                // Values 1 and 2 go to their own branches below and do not use this result.
                int thirds = cell.GetComponent<Chess>().RealNum / 3;
                float log = Mathf.Log(thirds, 2f);
                int spriteNumber = (int)((log + 1f) % 10f);
                if (cell.GetComponent<Chess>().RealNum == 1)
                {
                    cell.GetComponent<Chess>().SpriteNumber = 11;
                    cell.GetComponentInChildren<TextMesh>().text = cell.GetComponent<Chess>().RealNum.ToString();
                    cell.GetComponentInChildren<TextMesh>().color = new Color(0.29f, 0.52f, 0.70f, 1f);

                    cell.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(mSprites, cell.GetComponent<Chess>().SpriteNumber);
                    cell.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                    TextFontScaler.UpdateChessNumberLabel(cell);
                }
                else if (cell.GetComponent<Chess>().RealNum == 2)
                {
                    cell.GetComponent<Chess>().SpriteNumber = 11;
                    cell.GetComponentInChildren<TextMesh>().text = cell.GetComponent<Chess>().RealNum.ToString();
                    cell.GetComponentInChildren<TextMesh>().color = Color.black;

                    cell.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(mSprites, cell.GetComponent<Chess>().SpriteNumber);
                    cell.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                    TextFontScaler.UpdateChessNumberLabel(cell);
                }
                else
                {
                    // A wrapped result of 0 becomes 10, so sprites cycle through 1 to 10.
                    if (spriteNumber == 0)
                    {
                        spriteNumber = 10;
                    }
                    cell.GetComponent<Chess>().SpriteNumber = spriteNumber;
                    cell.GetComponentInChildren<TextMesh>().color = Color.white;
                    TextFontScaler.UpdateChessNumberLabel(cell);
                    cell.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(mSprites, spriteNumber);
                    cell.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                }
            }
        }
    }
    private void CanPress()
    {
        // Called through Invoke from Start; it lets the game accept input.
        GameProgress.GetInstance().IsReady = true;
    }
}
