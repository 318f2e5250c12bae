/*
 * Builds a board whose starting values are 1, 2, 4, 8 and 16. Start lays out a piece for each
 * ChessArray cell. On a fresh board, keyed by the SaveModel2Panel flag, each piece gets a random
 * value, and isExistNum caps each value at five pieces. The board then goes to AnimateBoardDrop,
 * and its highest value is recorded under Model2MaxNum. When the flag is 1, pieces are placed at
 * their final positions and filled from panel2.json. UpdateSprite maps RealNum to SpriteNumber and
 * sprite.
 */
using UnityEngine;

public class TwoInitManager: CommonInitManager
{
    public static TwoInitManager Instance;

    public GameObject Prefab;
    private Sprite[] spriteaArray;
    /// <summary>
    /// One row per starting value, where row x holds value 2^x, with five slots per row; a true
    /// slot is taken, so at most five pieces get each value and 25 pieces fill the table.
    /// </summary>
    private bool[,] isExistNum = new bool[5, 5];

    private void Awake()
    {
        Instance = this;
        spriteaArray = Resources.LoadAll<Sprite>("Sprites/MyAtlas/Chessatlas");
    }

    private void Start()
    {
        InitChess();
    }

    private void InitChess()
    {
        if (PlayerPrefs.GetInt("SaveModel2Panel") != 1)
        {
            GameProgress.GetInstance().IsReady = false;
            for (int i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    InitPrefab(i, j);
                }
            }
            
            ResetNeighbor();
            ChessBoardUtil.AnimateBoardDrop(ChessArray, "panel2.json", "SaveModel2Panel", TwoUIManager.Instance.CtrlManager);
            TwoUIManager.Instance.RecordMaxChessNumber(ChessArray, "Model2MaxNum");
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
            // Pieces are laid out first and LoadBoard is given the filled ChessArray; each piece
            // is then redrawn, and neighbors are collected only after that, unlike the fresh path.
            ChessSaveStorage.LoadBoard("panel2.json", ChessArray, spriteaArray);
            
            for (int i = 0; i < ChessArray.GetLength(0); i++)
            {
                for (int j = 0; j < ChessArray.GetLength(1); j++)
                {
                    UpdateSprite(ChessArray[i, j]);
                }
            }
            ResetNeighbor();
            GameProgress.GetInstance().IsReady = true;
            TwoUIManager.Instance.CtrlManager.GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    private void InitPrefab(int i, int j)
    {
        if (PlayerPrefs.GetInt("SaveModel2Panel") != 1)
        {
            GameObject chess = Instantiate(Prefab, new Vector3(Start_x + ColSpace * i, Start_y, StartMoveZ[j]), Quaternion.identity);
            ChessBoardUtil.SetupPiece(i, j, ChessArray, chess, this.transform);
            InitNum(chess);
        }
        else
        {
            GameObject chess = Instantiate(Prefab, new Vector3(Start_x + ColSpace * i, Start_y - RowSpace * j, Prefab.transform.position.z), Quaternion.identity);
            ChessBoardUtil.SetupPiece(i, j, ChessArray, chess, this.transform);
        }
        
    }

    private void InitNum(GameObject temp)
    {
        // Random.Range(0, 100) yields 0 to 99, split into five bands of 20: 0 to 19 gives 1, 20 to
        // 39 gives 2, 40 to 59 gives 4, 60 to 79 gives 8 and 80 to 99 gives 16, each taking the
        // first free slot in its row.
        int randomNum = Random.Range(0, 100);
        if (randomNum >= 0 && randomNum <= 19)
        {
            for (int i = 0; i < isExistNum.GetLength(1); i++)
            {
                if (!isExistNum[0, i])
                {
                    ChessInit(temp, 0, i, 1);
                    break;
                }
            }
            // If the chosen row was full the loop assigns nothing, and this fallback gives the
            // piece another value while its RealNum is still 0.
            CalculateNum(temp, 0);
        }
        else if (randomNum >= 20 && randomNum <= 39)
        {
            for (int i = 0; i < isExistNum.GetLength(1); i++)
            {
                if (!isExistNum[1, i])
                {
                    ChessInit(temp, 1, i, 2);
                    break;
                }
            }
            CalculateNum(temp, 1);
        }
        else if (randomNum >= 40 && randomNum <= 59)
        {
            for (int i = 0; i < isExistNum.GetLength(1); i++)
            {
                if (!isExistNum[2, i])
                { 
                    ChessInit(temp, 2, i, 4);
                    break;
                }
            }
            CalculateNum(temp, 2);
        }
        else if (randomNum >= 60 && randomNum <= 79)
        {
            for (int i = 0; i < isExistNum.GetLength(1); i++)
            {
                if (!isExistNum[3, i])
                {
                    ChessInit(temp, 3, i, 8);
                    break;
                }
            }
            CalculateNum(temp, 3);
        }
        else
        {
            for (int i = 0; i < isExistNum.GetLength(1); i++)
            {
                if (!isExistNum[4, i])
                {
                    ChessInit(temp, 4, i, 16);
                    break;
                }
            }
            CalculateNum(temp, 4);
        }
    }

    private void ChessInit(GameObject temp, int i, int j, int num)
    {
        temp.GetComponent<Chess>().RealNum = num;
        UpdateSprite(temp);
        isExistNum[i, j] = true;
    }

    /// <summary>
    /// Scans the other rows in order and takes the first free slot, setting RealNum to 2^x for that
    /// row. Example: row 0 full and chosen row 1 skipped gives x = 2 and value 4. With every slot
    /// used, the piece keeps RealNum 0.
    /// </summary>
    private void CalculateNum(GameObject chess, int i)
    {
        if (chess.GetComponent<Chess>().RealNum == 0)
        {
            for (int x = 0; x < isExistNum.GetLength(0); x++)
            {
                if (x == i)
                {
                    continue;
                }
                else
                {
                    for (int y = 0; y < isExistNum.GetLength(1); y++)
                    {
                        if (!isExistNum[x, y])
                        {
                            chess.GetComponent<Chess>().RealNum = (int)Mathf.Pow(2, x);
                            UpdateSprite(chess);
                            isExistNum[x, y] = true;
                            return;
                        }
                    }
                }
            }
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

    public void UpdateSprite(GameObject chess)
    {
        // SpriteNumber is the base-2 exponent mod 10, plus 1: RealNum 16 gives 4 % 10 + 1 = 5, and
        // RealNum 1024 gives 10 % 10 + 1 = 1, so sprites 1 to 10 repeat every ten doublings.
        float a = chess.GetComponent<Chess>().RealNum;
        float temp = Mathf.Log(a, 2);
        int spriteNumber = (int)(temp % 10) + 1;
        chess.GetComponent<Chess>().SpriteNumber = spriteNumber;
        TextFontScaler.UpdateChessNumberLabel(chess);
        chess.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(spriteaArray, spriteNumber);
    }
}
