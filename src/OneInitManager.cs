/*
 * Builds the 5x5 number board when the scene starts. Awake sets Instance and loads the piece
 * sprites, and Start calls Init. When "SaveModel1Panel" is not 1, each cell gets a random number
 * from 1 to 5 that differs from its left and upper neighbours. The new board then has its
 * neighbours collected, its maximum recorded and its drop animated, and health is reset to 5.
 * Otherwise the cells are placed at their final positions and filled from "panel1.json", and input
 * is enabled. InitXY reads the same flag, so both methods always take matching branches.
 */
using UnityEngine;
using System.Collections.Generic;
using OneUI;

public class OneInitManager : CommonInitManager
{
    public static OneInitManager Instance;

    public GameObject Prefab;

    public  Sprite[] SpriteArray;

    readonly int[] NumArray = new int[5] { 1, 2, 3, 4, 5 };

    void Awake()
    {
        Instance = this;

        SpriteArray = Resources.LoadAll<Sprite>("Sprites/MyAtlas/Chessatlas");
    }

    // Use this for initialization
    void Start()
    {
        Init();
    }

    void Init()
    {
        // GetInt returns 0 for a missing key, so a first run builds a new board.
        if(PlayerPrefs.GetInt("SaveModel1Panel") != 1)
        {
            // Rows are filled i-outer, j-inner, so InitNumber always finds (x-1,y) and (x,y-1)
            // already numbered.
            for(int i=0;i< ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    InitXY(i, j);
                }
            }

            // Neighbours are collected only after all 25 cells exist, since CollectNeighbors reads
            // the whole ChessArray.
            SetPanelIsCanMove();

            OneUIManager.Instance.RecordMaxChessNumber(ChessArray, "Model1MaxNum");

            ChessBoardUtil.AnimateBoardDrop(ChessArray, "panel1.json", "SaveModel1Panel", OneUIManager.Instance.CtrlManager);

            PlayerPrefs.SetInt("Model1Health", 5);
            TextFontScaler.SetImageColorsByState(OneUIManager.Instance.HealthArr, PlayerPrefs.GetInt("Model1Health"));
        }
        else
        {
            for (int i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    InitXY(i, j);
                }
            }

            SetPanelIsCanMove();

            // LoadBoard is handed the populated ChessArray, so every cell is created before it
            // runs.
            ChessSaveStorage.LoadBoard("panel1.json", ChessArray, SpriteArray);

            for (int i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    // Sprites are refreshed after loading because the loaded RealNum values decide
                    // them.
                    UpdateCellSprite(ChessArray[i, j]);
                }
            }

            TextFontScaler.SetImageColorsByState(OneUIManager.Instance.HealthArr, PlayerPrefs.GetInt("Model1Health"));

            GameProgress.GetInstance().IsReady = true;
            OneUIManager.Instance.CtrlManager.GetComponent<BoxCollider2D>().enabled = true;
        }
        
        

    }
    void InitXY(int x, int y)
    {
        if (PlayerPrefs.GetInt("SaveModel1Panel") != 1)
        {
            // A new board stacks every piece at Start_y, with Z taken from StartMoveZ by row. For
            // example, x=2 and y=3 gives (0.0, 2.2, -0.3).
            GameObject newChessPrefab = Instantiate(Prefab, new Vector3(Start_x + ColSpace * x, Start_y, StartMoveZ[y]), Quaternion.identity);
            ChessBoardUtil.SetupPiece(x, y, ChessArray, newChessPrefab, transform);

            InitNumber(x, y);

            UpdateCellSprite(newChessPrefab);
        }
        else
        {
            // A saved board uses the final grid position. For example, x=2 and y=3 gives (0.0,
            // 2.2-6.3=-4.1) at the prefab's own Z.
            GameObject newChessPrefab = Instantiate(Prefab, new Vector3(Start_x + ColSpace * x, Start_y - RowSpace * y, Prefab.transform.position.z), Quaternion.identity);
            ChessBoardUtil.SetupPiece(x, y, ChessArray, newChessPrefab, transform);

            // The prefab already carries a Chess, which LoadBoard fills; a second copy is not added.
            if (ChessArray[x, y].GetComponent<Chess>() == null)
            {
                ChessArray[x, y].AddComponent<Chess>();
            }
        }

        
        
    }

    void InitNumber(int x, int y)
    {
        if (x == 0 && y == 0)
        {
            // The int overload of Random.Range excludes its upper bound, so the index is 0–4 and
            // the value is 1–5.
            int RandomNum = Random.Range(0, NumArray.Length);
            ChessArray[x, y].GetComponent<Chess>().RealNum = NumArray[RandomNum];//1-5
        }
        else if (x == 0)
        {
            ChessArray[x, y].GetComponent<Chess>().RealNum = GetNextNum(ChessArray[x, y - 1].GetComponent<Chess>().RealNum);//取下一个不同的数
        }
        else if (y == 0)
        {
            ChessArray[x, y].GetComponent<Chess>().RealNum = GetNextNum(ChessArray[x - 1, y].GetComponent<Chess>().RealNum);
        }
        else if (x != 0 && y != 0)
        {
            // Both the left and the upper values are excluded. With 2 and 4 the pick comes from
            // {1,3,5}; if they are equal, four values remain.
            ChessArray[x, y].GetComponent<Chess>().RealNum = GetNextNumForSandY(ChessArray[x - 1, y].GetComponent<Chess>().RealNum, ChessArray[x, y - 1].GetComponent<Chess>().RealNum);
        }

    }

    /// <summary>
    /// Collects every NumArray value except the given one and picks one at random. With five
    /// distinct values and at most two excluded, the list is never empty.
    /// </summary>
    int GetNextNum(int _Left1)
    {
        List<int> tempList = new List<int>();

        for(int i = 0; i < NumArray.Length; i++)
        {
            if(NumArray[i] == _Left1)
            {
                continue;
            }

            if (tempList.IndexOf(NumArray[i]) == -1)
            {
                tempList.Add(NumArray[i]);
            }
        }

        int value = Random.Range(0, tempList.Count);
        return tempList[value];

    }

    int GetNextNumForSandY(int _Left2, int _Left1)
    {
        List<int> tempList = new List<int>();

        for (int i = 0; i < NumArray.Length; i++)
        {
            if (NumArray[i] == _Left1 || NumArray[i] == _Left2)
            {
                continue;
            }

            if (tempList.IndexOf(NumArray[i]) == -1)
            {
                tempList.Add(NumArray[i]);
            }
        }

        int value = Random.Range(0, tempList.Count);
        return tempList[value];

    }

    void SetPanelIsCanMove()
    {
        for (int i = 0; i < ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < ChessArray.GetLength(1); j++)
            {
                ChessArray[i, j].GetComponent<Chess>().CollectNeighbors(true, ChessArray);
            }
        }
    }
    
    public void UpdateCellSprite(GameObject _GameObject)
    {
        int realNum = _GameObject.GetComponent<Chess>().RealNum;//真实数
        // For example, a RealNum of 23 gives token 3, and 20 gives 0.
        int spriteNumber = realNum % 10;//token数

        _GameObject.GetComponent<Chess>().SpriteNumber = spriteNumber;//1-9再取模赋给Token

        // A token of 0 is looked up as sprite 10, since no sprite is keyed 0.
        _GameObject.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(SpriteArray,spriteNumber == 0?10:spriteNumber);

        TextFontScaler.UpdateChessNumberLabel(_GameObject);

    }
}
