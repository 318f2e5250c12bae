/*
 * Picks the board mode at scene start and builds that mode's pieces. InitManager.Start reads
 * GameProgress, creates a root object carrying TenInitManager or TwoNInitManager, and adds the
 * matching control manager to PlayGround. Each mode manager creates a piece for every ChessArray
 * cell and collects neighbor lists. On a fresh board it gives the pieces values from a fixed
 * 25-cell pool and hands the board to ChessBoardUtil.AnimateBoardDrop. When its PlayerPrefs flag
 * is 1, it places pieces at their final rows and restores values from a JSON save.
 * RefreshChessView turns a piece's RealNum into its SpriteNumber, sprite and label.
 */
using UnityEngine;

public class InitManager : CommonInitManager
{
    //棋盘墙
    public GameObject PlayGround;
    /// <summary>
    /// Filled from the piece atlas by TenInitManager.Awake and read by its RefreshChessView and
    /// save loading; TwoNInitManager keeps its own spriteArray instead.
    /// </summary>
    protected Sprite[] AtlasSprites = null;

    private const string mode10 = "ModeTen";
    private const string mode2048 = "ModeTwoN";
    public const string chessABName = "newchess";
    public const string chessName = "chessPrefab";
    public const string particleABName = "particle";
    public const string particleName = "ChessTwo";
    public const string chessPrefabPath = "Prefabs/chessPrefab";
    public const string particlePrefabPath = "Prefabs/ChessTwo";
    private Transform modeRoot;

    private void Start()
    {
        // Only MakeTen and TwoN are handled; any other mode leaves modeRoot null and adds no
        // managers.
        if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.MakeTen)
        {
            // AddComponent on an active object runs the new component's Awake at once, so the mode
            // manager's prefab and sprites are loaded before its Start builds the board.
            modeRoot = new GameObject(mode10).transform;
            modeRoot.gameObject.AddComponent<TenInitManager>();
            PlayGround.AddComponent<TenCtrlManager>();
        }
        else if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.TwoN)
        {
            modeRoot = new GameObject(mode2048).transform;
            modeRoot.gameObject.AddComponent<TwoNInitManager>();
            PlayGround.AddComponent<TwoNCtrlManager>();
        }
    }
}

public class TwoNInitManager : InitManager
{
    public static TwoNInitManager Instance;

    private Sprite[] spriteArray;
    public GameObject Prefab;
    private readonly Color openColor = new Color(124f / 255, 179f / 255, 186f / 255, 255f / 255);

    /// <summary>
    /// Starting-value pool of 25 cells: nine 2s, eight 4s and eight 8s. ChessInit draws from it
    /// without replacement, zeroing each used cell, so a fresh board is a shuffle of these values
    /// for up to 25 pieces.
    /// </summary>
    private int[,] randomNum = new[,]
    {
        { 2, 2, 2, 2, 2 },
        { 2, 2, 2, 2, 4 },
        { 4, 4, 4, 4, 4 },
        { 4, 4, 8, 8, 8 },
        { 8, 8, 8, 8, 8 }
    };

    private void Awake()
    {
        Instance = this;
        spriteArray = Resources.LoadAll<Sprite>("Sprites/MyAtlas/Chessatlas");
        Prefab = Resources.Load<GameObject>(chessPrefabPath);
    }

    private void Start()
    {
        // Tool counts are refreshed before the board is built, in both the fresh and restored cases.
        TwoModeUIManager.Instance.ReloadToolCounts();
        // Any flag value other than 1 means a fresh board, including the 0 that GetInt returns for
        // a key never saved; the same key goes to AnimateBoardDrop together with the save file
        // name.
        if (PlayerPrefs.GetInt("ModeTwonInit") != 1)
        {
            for (int i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    InitChess(i, j);
                }
            }

            // Neighbor lists must exist before CheckSame, which compares each piece with its
            // NeighborList entries; ChessInt later swaps only RealNum values between existing
            // objects, so these lists stay valid without being collected again.
            ResetNeighbor();
            if (!CheckSame())
            {
                ChessInt();
            }

            ChessBoardUtil.AnimateBoardDrop(ChessArray, "panel2N.json", "ModeTwonInit", TwoModeUIManager.Instance.CtrlManager);
        }
        else
        {
            for (int i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    InitChess(i, j);
                }
            }

            ResetNeighbor();
            // Restored pieces were created without values, so loading fills them in and the loop
            // below redraws each one from its RealNum.
            ChessSaveStorage.LoadBoard("panel2N.json", ChessArray, spriteArray);
            for (int i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    RefreshChessView(ChessArray[i, j]);
                }
            }

            // Readiness and the control object's BoxCollider2D are switched on only after every
            // piece shows its loaded value.
            GameProgress.GetInstance().IsReady = true;
            TwoModeUIManager.Instance.CtrlManager.GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    private void InitChess(int i, int j)
    {
        // Fresh pieces all start at height Start_y with a per-row depth from StartMoveZ[j], the
        // layout AnimateBoardDrop then receives; restored pieces go straight to their row.
        // Example: column 2, row 3 lands at x = Start_x + 2 * ColSpace, y = Start_y - 3 *
        // RowSpace.
        if (PlayerPrefs.GetInt("ModeTwonInit") != 1)
        {
            GameObject chess = Instantiate(Prefab,
                new Vector3(Start_x + ColSpace * i, Start_y, StartMoveZ[j]), Quaternion.identity);
            ChessBoardUtil.SetupPiece(i, j, ChessArray, chess, transform);
            //旋转卡片至正确位置		
            chess.transform.localRotation = Quaternion.Euler(Vector3.zero);
            ChessInit(chess);
        }
        else
        {
            GameObject chess = Instantiate(Prefab,
                new Vector3(Start_x + ColSpace * i, Start_y - RowSpace * j, Prefab.transform.position.z),
                Quaternion.identity);
            ChessBoardUtil.SetupPiece(i, j, ChessArray, chess, transform);
            //旋转卡片至正确位置
            chess.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }

    private void ChessInit(GameObject temp)
    {
        // The int overload of Random.Range excludes its maximum, so a and b cover every row and
        // column of the pool; a cell already drawn holds 0 and triggers a retry with a fresh
        // random pair.
        int a = Random.Range(0, randomNum.GetLength(0));
        int b = Random.Range(0, randomNum.GetLength(1));
        if (randomNum[a, b] != 0)
        {
            temp.GetComponent<Chess>().RealNum = randomNum[a, b];
            RefreshChessView(temp);
            randomNum[a, b] = 0;
        }
        else
        {
            ChessInit(temp);
        }
    }

    public void RefreshChessView(GameObject temp)
    {
        int a = temp.GetComponent<Chess>().RealNum;
        // A RealNum of 0 marks an empty piece: its numbers, label text and sprite are all cleared.
        if (a == 0)
        {
            temp.GetComponent<Chess>().ShowNum = 0;
            temp.GetComponent<Chess>().SpriteNumber = 0;
            temp.GetComponentInChildren<TextMesh>().text = null;
            temp.GetComponentInChildren<SpriteRenderer>().sprite = null;
        }
        else
        {
            TextFontScaler.UpdateChessNumberLabel(temp);

            // The sprite index is the base-2 exponent of the value, truncated to int: RealNum 8
            // gives 3, and RealNum 12 gives about 3.58, which truncates to 3.
            double exponent = Mathf.Log(a, 2);

            temp.GetComponent<Chess>().SpriteNumber = CalculateNum((int)exponent);
            temp.GetComponentInChildren<SpriteRenderer>().sprite =
                ResourcesManager.FindSpriteByName(spriteArray, temp.GetComponent<Chess>().SpriteNumber);
            TextFontScaler.UpdateChessNumberLabel(temp);
        }
    }

    /// <summary>
    /// Reports whether any piece already has a neighbor with the same RealNum; Start calls ChessInt
    /// only when no such pair exists.
    /// </summary>
    private bool CheckSame()
    {
        //棋子逐个判断
        for (int j = 0; j < ChessArray.GetLength(0); j++)
        {
            for (int k = 0; k < ChessArray.GetLength(1); k++)
            {
                if (CheckSame(ChessArray[j, k]))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool CheckSame(GameObject temp)
    {
        for (int a = 0; a < temp.GetComponent<Chess>().NeighborList.Count; ++a)
        {
            if (temp.GetComponent<Chess>().RealNum == temp.GetComponent<Chess>().NeighborList[a].GetComponent<Chess>().RealNum)
            {
                return true;
            }
        }

        return false;
    }

    //二合一，交换位置
    private void ChessInt()
    {
        // Finds the first piece, scanning the first index in the outer loop, whose value appears
        // elsewhere, then swaps that pair's value into ChessArray[0, 0] and [1, 0]. Example: if
        // two 4s at [2, 3] and [4, 1] are the first match found, both 4s end up at [0, 0] and [1,
        // 0].
        for (int i = 0; i < ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < ChessArray.GetLength(1); j++)
            {
                GameObject temp = ChessArray[i, j];
                GameObject anoChess = CheckChess(temp);
                if (anoChess != null)
                {
                    ExChange(temp, ChessArray[0, 0]);
                    ExChange(anoChess, ChessArray[1, 0]);
                    // One pair is enough; a later swap could part it again.
                    return;
                }
            }
        }
    }

    //二合一
    private GameObject CheckChess(GameObject temp)
    {
        for (int i = 0; i < ChessArray.GetLength(0); ++i)
        {
            for (int j = 0; j < ChessArray.GetLength(1); ++j)
            {
                // Another piece is told apart by world position rather than by object identity;
                // returns the first match in scan order, or null when the value is unique.
                if (ChessArray[i, j].GetComponent<Chess>().RealNum == temp.GetComponent<Chess>().RealNum && ChessArray[i, j].transform.position != temp.transform.position)
                {
                    return ChessArray[i, j];
                }
            }
        }

        return null;
    }

    private void ExChange(GameObject temp, GameObject temp2)
    {
        int tempNum = temp.GetComponent<Chess>().RealNum;
        int temp2Num = temp2.GetComponent<Chess>().RealNum;
        temp.GetComponent<Chess>().RealNum = temp2Num;
        temp2.GetComponent<Chess>().RealNum = tempNum;
        RefreshChessView(temp);
        RefreshChessView(temp2);
        
    }


    public void ResetNeighbor()
    {
        for (int i = 0; i < ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < ChessArray.GetLength(1); j++)
            {
                ChessArray[i, j].GetComponent<Chess>().CollectNeighbors(true, ChessArray);
            }
        }
    }

    //定位图片
    private int CalculateNum(int i)
    {
        // Called with the base-2 exponent of an int value, which is at most 30, so this branch
        // returns the exponent unchanged.
        if (i <= 2048)
        {
            return i;
        }
        else
        {
            i = i / 2;
            CalculateNum(i);
        }

        return 1;
    }
}

public class TenInitManager : InitManager
{
    public static TenInitManager Instance;
    public GameObject Prefab;
    /// <summary>
    /// Opaque tint of RGB 124, 179, 186 out of 255, applied to empty pieces in RefreshChessView.
    /// </summary>
    private readonly Color openColor = new Color(124f / 255, 179f / 255, 186f / 255, 255f / 255);

    /// <summary>
    /// Starting-value pool: 1 through 5 four times each, 6 four times and 7 once, 25 cells drawn
    /// without replacement by InitNum in the same way as the TwoN pool.
    /// </summary>
    private int[,] randomNum = new int[,] 
    {
        {1,2,3,4,5},
        {1,2,3,4,5},
        {1,2,3,4,5},
        {1,2,3,4,5},
        {6,6,6,6,7}
    };

    private void Awake()
    {
        Instance = this;
        Prefab = Resources.Load<GameObject>(chessPrefabPath);
        AtlasSprites = Resources.LoadAll<Sprite>("Sprites/MyAtlas/Chessatlas");
    }

    private void Start()
    {
        TwoModeUIManager.Instance.ReloadToolCounts();
        InitpanelU();
    }

    private void InitpanelU()
    {
        // Same fresh-or-restore split as TwoN, keyed on ModeTenInit and panel10.json, but with no
        // same-value check before the drop.
        if (PlayerPrefs.GetInt("ModeTenInit") != 1)
        {
            for (int i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    InitPrefab(i, j);
                }
            }

            ResetNeighbor();
            ChessBoardUtil.AnimateBoardDrop(ChessArray, "panel10.json", "ModeTenInit", TwoModeUIManager.Instance.CtrlManager);
        }
        else
        {

            for (int i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    InitPrefab(i, j);
                }
            }

            ResetNeighbor();
            ChessSaveStorage.LoadBoard("panel10.json", ChessArray, AtlasSprites);
            for (int i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    RefreshChessView(ChessArray[i, j]);
                }
            }

            GameProgress.GetInstance().IsReady = true;
            TwoModeUIManager.Instance.CtrlManager.GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    private void InitPrefab(int i, int j)
    {
        if (PlayerPrefs.GetInt("ModeTenInit") != 1)
        {
            GameObject chess = Instantiate(Prefab,
                new Vector3(Start_x + ColSpace * i, Start_y, StartMoveZ[j]), Quaternion.identity);
            ChessBoardUtil.SetupPiece(i, j, ChessArray, chess, transform);
            //旋转卡片至正确位置		
            chess.transform.localRotation = Quaternion.Euler(Vector3.zero);
            InitNum(chess);
        }
        else
        {
            GameObject chess = Instantiate(Prefab,
                new Vector3(Start_x + ColSpace * i, Start_y - RowSpace * j, Prefab.transform.position.z),
                Quaternion.identity);
            ChessBoardUtil.SetupPiece(i, j, ChessArray, chess, transform);
            //旋转卡片至正确位置
            chess.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }

    private void InitNum(GameObject temp)
    {
        int a = Random.Range(0, randomNum.GetLength(0));
        int b = Random.Range(0, randomNum.GetLength(1));
        if (randomNum[a, b] != 0)
        {
            temp.GetComponent<Chess>().RealNum = randomNum[a, b];
            RefreshChessView(temp);
            randomNum[a, b] = 0;
        }
        else
        {
            InitNum(temp);
        }
    }

    public void RefreshChessView(GameObject temp)
    {
        int a = temp.GetComponent<Chess>().RealNum;
        // Values 1 to 10 use the value itself as ShowNum, SpriteNumber and label text, so sprite n
        // belongs to the piece showing n.
        if (a <= 10 && a > 0)
        {
            temp.GetComponent<Chess>().ShowNum = a;
            temp.GetComponent<Chess>().SpriteNumber = a;
            temp.GetComponentInChildren<SpriteRenderer>().sprite =
                ResourcesManager.FindSpriteByName(AtlasSprites, a);
            temp.GetComponentInChildren<TextMesh>().text = a.ToString();
            TextFontScaler.UpdateChessNumberLabel(temp);
        }
        else if (a > 10)
        {
            // Above 10 the sprite comes from the exponent of the tens part, truncated: 40 gives 40
            // / 10 = 4 and exponent 2, while 30 gives 3 and about 1.58, which truncates to 1.
            TextFontScaler.UpdateChessNumberLabel(temp);
            int tens = a / 10;
            double exponent = Mathf.Log(tens, 2);
            temp.GetComponent<Chess>().SpriteNumber = CalculateNum((int)exponent);
            temp.GetComponentInChildren<SpriteRenderer>().sprite =
                ResourcesManager.FindSpriteByName(AtlasSprites, temp.GetComponent<Chess>().SpriteNumber);
            TextFontScaler.UpdateChessNumberLabel(temp);
        }
        else if (a==0)
        {
            // An empty piece loses its sprite and text and is tinted openColor; negative values
            // match no branch and leave the view unchanged.
            temp.GetComponentInChildren<SpriteRenderer>().sprite = null;
            temp.GetComponentInChildren<SpriteRenderer>().color = openColor;
            temp.GetComponentInChildren<TextMesh>().text = null;
        }
    }

    public void ResetNeighbor()
    {
        for (int i = 0; i < ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < ChessArray.GetLength(1); j++)
            {
                ChessArray[i, j].GetComponent<Chess>().CollectNeighbors(false, ChessArray);
            }
        }
    }

    //定位图片
    private int CalculateNum(int i)
    {
        if (i <= 2048)
        {
            return i;
        }
        else
        {
            i = i / 2;
            CalculateNum(i);
        }

        return 1;
    }
}
