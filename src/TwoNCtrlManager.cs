/*
 * Runs one board of the power-of-two chain mode. A single touch starts a chain on a tile, dragging
 * adds adjacent tiles of equal value or backs up to an earlier one, and release merges the chain
 * into its last tile. The merge animates pooled copies along the chain and scores the result, then
 * lets tiles fall within each column and refills empty cells with new falling tiles. The scissors
 * tool instead removes one tapped tile and refills row 0 of its column from a neighbor's value.
 * The chain list, the falling counter and the board collider are shared across tween callbacks, so
 * input stays off from release until a refill completes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;
/// <summary>
/// Singleton. Awake publishes the instance and loads the prefabs, and Start builds the pools from
/// them, so the pools and newSprite exist only after Start.
/// </summary>
public class TwoNCtrlManager : MonoBehaviour
{
    public static TwoNCtrlManager Instance;
    private GameObject NormalchessPrefab;
    private GameObject particlePrefab;

    private readonly Vector3 selectedScale = new Vector3(0.8f, 0.8f, 0.8f);
    /// <summary>
    /// Current chain in touch order. Index k is also the DOTween id of that tile's select-scale
    /// tween, which is how backtracking and a single-tile release kill the right tween.
    /// </summary>
    private List<GameObject> greenChess = new List<GameObject>();
    private GameObjectPool chessPool;
    private const string ChessPoolName = "chessPool";
    private GameObjectPool particlePool;
    private const string ParticlePoolName = "particlePool";
    readonly Color blueColor = new Color(0.4862745f, 0.7019608f, 0.7294118f);
    readonly Color yellow = new Color(0.9098039f, 0.7607843f, 0.2627451f, 1.0f);

    /// <summary>
    /// Touch-down point stored for the scissors tool; OnTouchEnd looks up the tile here, not at the
    /// release point.
    /// </summary>
    private Vector3 pos;
    private Sprite newSprite;
    /// <summary>
    /// Count of new tiles still falling. FallInto raises it for each tile and lowers it on each
    /// landing, and scales reset only when it returns to zero.
    /// </summary>
    private int nodeInActiveNum;
    readonly Vector3 normalScale = Vector3.one;
    static TweenCallback hh;

    void Awake()
    {
        Instance = this;
        NormalchessPrefab = Resources.Load<GameObject>("Prefabs/chessPrefab");
        particlePrefab = Resources.Load<GameObject>("Prefabs/ChessTwo");
    }
    void Start()
    {
        chessPool = new GameObjectPool(NormalchessPrefab, 5, ChessPoolName);
        particlePool = new GameObjectPool(particlePrefab, 5, ParticlePoolName);
        newSprite = Resources.Load<Sprite>("Sprites/Bg/y");
    }
    /// <summary>
    /// Marks a tile as chained. A pooled particle effect is placed at the tile's position, tinted,
    /// given a material loaded on each call and switched on, and the tile's sprite is swapped. The
    /// effect is later found by position, so DespawnAt on this tile's position removes it.
    /// </summary>
    void HighlightChess(GameObject chess, Sprite sprite, Color color)
    {
        GameObject effect = particlePool.Spawn(chess.transform.position);
        chess.GetComponentInChildren<SpriteRenderer>().sprite = sprite;
        ParticleSystem particle = effect.transform.GetChild(0).GetComponent<ParticleSystem>();
        ParticleSystem.MainModule mainModule = particle.main;
        mainModule.startColor = color;
        effect.transform.GetChild(0).GetComponent<Renderer>().material = Resources.Load<Material>("Materials/qq");
        effect.transform.GetChild(0).gameObject.SetActive(true);
        TwoModeUIManager.Instance.PlayOperationClip(0);

    }
    /// <summary>
    /// Acts only when exactly one touch is present and in the matching phase, so a plain mouse
    /// click with no touch does nothing; the world point still comes from Input.mousePosition.
    /// </summary>
    void OnMouseDown()
    {
        Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                OnTouchBegin(position);
            }
        }
    }
    void OnMouseDrag()
    {
        Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                OnTouchMove(position);
            }
        }
    }

    void OnMouseUp()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                OnTouchEnd();
            }
        }
    }
    void OnTouchBegin(Vector3 touchPosition)
    {
        // With no tool selected a new chain begins, and the previous chain is dropped even if the
        // touch misses every tile.
        if (GameProgress.GetInstance().CurrentTool == GameProgress.ToolSelect.None)
        {
            greenChess.Clear();
            GameObject startChess = ChessBoardUtil.GetPieceAt(touchPosition, TwoNInitManager.Instance.ChessArray);


            if (startChess == null)
            {
                return;
            }
            // IsReady stays false for the whole drag, until OnTouchEnd sets it back.
            GameProgress.GetInstance().IsReady = false;
            
            greenChess.Add(startChess);
            HighlightChess(startChess, newSprite, yellow);
            // Tween id 0 matches this tile's index in greenChess.
            startChess.transform.DOScale(selectedScale, 0.1f).SetId(0).Play();

        }
        else if (GameProgress.GetInstance().CurrentTool == GameProgress.ToolSelect.Sccior)
        {
            pos = touchPosition;
        }


    }
    void OnTouchMove(Vector3 touchPosition)
    {
        if (GameProgress.GetInstance().CurrentTool != GameProgress.ToolSelect.None)
        {
            return;
        }
        if (greenChess.Count == 0)
        {
            return;
        }

        // The preview sum is shown on every move event, even when the finger is over no tile.
        int value = CalculateMergeValue();
        TwoModeUIManager.Instance.ShowSumNumber(value, newSprite);

        
        GameObject ghost = ChessBoardUtil.GetPieceAt(touchPosition, TwoNInitManager.Instance.ChessArray);
        int targetNum = greenChess[greenChess.Count - 1].GetComponent<Chess>().RealNum;
        if (ghost == null)
        {
            return;
        }

        // A new tile joins only if it equals the last tile's value and is in the last tile's
        // NeighborList. The effect on the previous end is despawned, so only the chain end keeps
        // one.
        if (greenChess.IndexOf(ghost) == -1)
        {
            int possibleNum = ghost.GetComponent<Chess>().RealNum;
            if (possibleNum == targetNum)
            {
                if (greenChess[greenChess.Count - 1].GetComponent<Chess>().NeighborList.IndexOf(ghost) != -1)
                {
                    particlePool.DespawnAt(greenChess[greenChess.Count - 1].transform.position);
                    greenChess.Add(ghost);
                    HighlightChess(ghost, newSprite, yellow);
                    ghost.transform.DOScale(selectedScale, 0.1f).SetId(greenChess.Count - 1);

                }

            }
        }
        else
        {

            // Dragging back over a chain tile trims everything after it. For a chain of 5 with the
            // ghost at index 1, j runs 4, 3, 2: each tween with id j is killed, and the tile's
            // scale, view and effect are reset before it is removed. The shrinking Count then ends
            // the outer loop.
            for (int i = 0; i < greenChess.Count; i++) 
            {
                if (greenChess[i] == ghost)//当前的虚线的棋子是列表中其中一个
                {
                    for (int j = greenChess.Count - 1; j > i; j--)
                    {
                        if (DOTween.IsTweening(j))
                        {
                            DOTween.Kill(j);
                        }
                        greenChess[j].transform.localScale = normalScale;
                        TwoNInitManager.Instance.RefreshChessView(greenChess[j]);

                        particlePool.DespawnAt(greenChess[j].transform.position);
                        greenChess.Remove(greenChess[j]);
                    }
                }
            }
        }
    }
    void OnTouchEnd()
    {
        if (GameProgress.GetInstance().CurrentTool == GameProgress.ToolSelect.None)
        {
            // Release clears the preview and every particle effect before deciding what the chain
            // does.
            TwoModeUIManager.Instance.HideSumNumber();
            GameProgress.GetInstance().IsReady = true;
            particlePool.DespawnAll();



            //当起始点无效时
            if (greenChess.Count == 0)
            {
                return;
            }
            #region 当起点有效，但只记录到起点时
            // A lone tile is not a merge. It is restored and the list is emptied, so a later move
            // event finds Count 0.
            if (greenChess.Count == 1)//当起点有效，但只记录到起点时
            {
                greenChess[0].transform.localScale = normalScale ;
                TwoNInitManager.Instance.RefreshChessView(greenChess[0]);
                greenChess.Remove(greenChess[0]);

                if (DOTween.IsTweening(0))
                {
                    DOTween.Kill(0);
                }
                return;
            }
            #endregion
            #region  当 有的棋盘记录个数大于1时
            // Input stays blocked from here until FallInto finds the board full with a move left
            // and turns the collider and IsReady back on.
            transform.GetComponent<BoxCollider2D>().enabled = false;
            GameProgress.GetInstance().IsReady = false;
            // Every tile but the last is swapped for a moving pooled copy, and its board cell is
            // emptied at once. The last tile stays on the board and receives the merged value.
            // greenChess must not change until the final move ends, because the callbacks read it.
            for (int i = 0; i < greenChess.Count; i++)
            {
                if (i < greenChess.Count - 1)
                {
                    GameObject movingChess = DetachChess(greenChess[i]);
                    movingChess.transform.localScale = selectedScale;
                    movingChess.GetComponentInChildren<SpriteRenderer>().sprite = newSprite;
                    MoveAlongChain(movingChess, i);
                }
            }
            #endregion
        }
        else if (GameProgress.GetInstance().CurrentTool == GameProgress.ToolSelect.Sccior)
        {
            // A tap between tiles finds no tile and leaves the scissors selected.
            GameObject cutChess = ChessBoardUtil.GetPieceAt(pos, TwoNInitManager.Instance.ChessArray);
            if (cutChess == null) return;
            // The scissors are consumed before the shrink animation starts.
            GameProgress.GetInstance().IsReady = false;
            GameProgress.GetInstance().CurrentTool = GameProgress.ToolSelect.None;
            transform.GetComponent<BoxCollider2D>().enabled = false;
            GameObject clone = DetachChess(cutChess);

            Tween shrinkTween = clone.transform.DOScale(Vector3.zero, 0.2f);
            // The refill after a cut runs only when the shrink finishes. It passes true, so row 0
            // gets a neighbor-derived value.
            shrinkTween.onComplete = () =>
            {
                chessPool.Despawn(clone);
                TwoModeUIManager.Instance.ApplyScissorUse("ModeTwonSccior");
                DropChess(true);
            };
            shrinkTween.onPlay = () =>
            {
                // Sound plays only when the stored Sound preference is exactly 1.
                if (PlayerPrefs.GetInt("Sound") == 1)
                {
                    TwoModeUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/putoff");
                    TwoModeUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().Play();
                }
            };

        }
    }

    /// <summary>
    /// Splits a tile into a moving copy and an empty cell. A pooled clone takes the tile's values,
    /// and the source cell is set to RealNum 0 right away. Because the cell reads as empty before
    /// any animation ends, later scans such as DropChess treat it as a hole immediately.
    /// </summary>
    GameObject DetachChess(GameObject source)
    {
        GameObject clone = chessPool.Spawn(source.transform.position);
        CopyChess(clone, source);
        source.transform.localScale = normalScale;
        ClearChess(source);

        return clone;
    }

    /// <summary>
    /// Copies the value, shown value, sprite index and font size onto target, then redraws it;
    /// scale is not copied.
    /// </summary>
    void CopyChess(GameObject target, GameObject source)
    {
        target.GetComponent<Chess>().RealNum = source.GetComponent<Chess>().RealNum;
        target.GetComponent<Chess>().ShowNum = source.GetComponent<Chess>().ShowNum;
        target.GetComponent<Chess>().SpriteNumber = source.GetComponent<Chess>().SpriteNumber;
        target.GetComponentInChildren<TextMesh>().fontSize = source.GetComponentInChildren<TextMesh>().fontSize;
        TwoNInitManager.Instance.RefreshChessView(target);
    }
    /// <summary>
    /// 将这个棋子数字设置为假的
    /// </summary>
    void ClearChess(GameObject chess)
    {
        // RealNum 0 is the empty marker that DropChess, AddNewChess and IsBoardFull test for.
        chess.GetComponent<Chess>().RealNum = 0;
        chess.transform.localScale = normalScale;
        TwoNInitManager.Instance.RefreshChessView(chess);
    }
    void MoveAlongChain(GameObject movingChess, int index)
    {
        // Copies depart one after another: copy i waits i × 0.15 s and travels for 0.15 s. In a
        // 4-tile chain, copies 0, 1 and 2 arrive at 0.15, 0.30 and 0.45 s.
        Tween moveTween = movingChess.transform.DOMove(greenChess[index + 1].transform.position, 0.15f).SetDelay(index * 0.15f);
        moveTween.onComplete = () =>
        {
            movingChess.transform.localScale = normalScale;
            chessPool.Despawn(movingChess);
            // Only the copy arriving at the last tile finishes the merge; earlier copies just
            // return to the pool.
            if (index + 1 == greenChess.Count - 1)
            {
                TwoModeUIManager.Instance.PlayOperationClip(1);
                greenChess[index + 1].transform.localScale = normalScale;
                int chainCount = greenChess.Count;
                int mergedValue = CalculateMergeValue();
                // The merged value uses the full chain length, still intact because the list has
                // not changed since release.
                greenChess[index + 1].GetComponent<Chess>().RealNum = mergedValue;
                #region 得分更新
                int score = mergedValue;
                int multiple = 1;
                // Score doubles while the crazy-time counter is positive, so a merge to 16 then
                // scores 32 with multiple 2.
                if (GameProgress.GetInstance().CrazyTimeElapsed > 0)
                {
                    multiple = 2;
                }
                score *= multiple;
                TwoModeUIManager.Instance.ShowScorePop(greenChess[index + 1], score, multiple);
                /*更新得分*/

                TwoModeUIManager.Instance.AddScore("ModeTwonScore", "ModeTwonBest", CalbeTor.Configuration.LEADERBOARD_ID[5], score);
                greenChess[index + 1].transform.DOScale(normalScale, 0.1f);
                TwoNInitManager.Instance.RefreshChessView(greenChess[index + 1]);

                #endregion
                GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.TwoN, TwoModeUIManager.Instance, score);     
                // The per-chain score effect plays only when this score did not pass the round.
                bool hasLevelUp = GameProgress.GetInstance().IsRoundPassed(GameProgress.Mode.TwoN);

                if (!hasLevelUp)
                {
                    TwoModeUIManager.Instance.PlayModeScoreEffect(chainCount);
                }
                DropChess(false);

            }
        };
    }

    /// <summary>
    /// Rounds the chain total down to a power of two: the last value times the chain length, then
    /// the truncated log2, then 2 raised to it. Three 4s give 12 and log2 ≈ 3.58, so 8; three 8s
    /// give 24, so 16. Needs a non-empty chain.
    /// </summary>
    int CalculateMergeValue()
    {
        int chessNumTemp = 0;
        chessNumTemp = greenChess[greenChess.Count - 1].GetComponent<Chess>().RealNum * greenChess.Count;//8*2=16
        double y = Mathf.Log(chessNumTemp, 2);
        int leftPow = 0;
        leftPow = (Int32)y;
        return (int)Mathf.Pow(2, leftPow);
    }

    /// <summary>
    /// Lets tiles fall within each column i, scanning rows j from the highest index toward 0. An
    /// empty cell pulls the nearest filled cell with a lower row index. DetachChess empties that
    /// source at once, so when the scan reaches it, it pulls from further up. With only row 3
    /// empty, rows 2, 1 and 0 each shift down one, leaving row 0 empty. Row 0 is never filled here.
    /// </summary>
    void DropChess(bool isScissor)
    {
        for (int i = 0; i < TwoNInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = TwoNInitManager.Instance.ChessArray.GetLength(1) - 1; j > -1; j--)
            {
                if(TwoNInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum == 0)//当这个位置上的数字为假时
                {
                    if (j!= 0)//当这个位置不是第一个位置时
                    {
                        for (int g = j; g > -1; g--)
                        {
                            if (TwoNInitManager.Instance.ChessArray[i, g].GetComponent<Chess>().RealNum != 0)
                            {
                                DropTo(TwoNInitManager.Instance.ChessArray[i, g], TwoNInitManager.Instance.ChessArray[i, j]);
                                break;
                            }
                        }
                    }
                }       
            }
        }
        
        // The refill waits 0.3 s, longer than the 0.1 s drop tweens, so landed copies have written
        // their values before empty cells are counted.
        if (!isScissor)
        {
            
            Invoke("AddNewChess", 0.3f);//这个时间很关键，不然会接连重复生成，所生成的棋子集中一起了
        }
        else
        {
           
            Invoke("AddNewWithSccior", 0.3f);
        }
    }
    void DropTo(GameObject source, GameObject target)
    {
        // The moving copy writes into the target only on landing, so the target stays at RealNum 0
        // during the 0.1 s drop.
        GameObject chess = DetachChess(source);
        chess.transform.localScale = normalScale;
        Tween dropTween = chess.transform.DOMove(target.transform.position, 0.1f);
        dropTween.onComplete = () =>
         {
             OnDropComplete(target, chess);
         };
    }
    void OnDropComplete(GameObject target, GameObject movedChess)
    {
        CopyChess(target, movedChess);
        target.transform.localScale = normalScale;
        chessPool.Despawn(movedChess);
    }
    void AddNewChess()
    {
        // Reset before spawning; FallInto raises it once for each new tile.
        nodeInActiveNum = 0;//还未添加的数量

        for (int i = 0; i < TwoNInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < TwoNInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                // Every cell still empty gets a new tile, spawned above row 0 of its column and
                // dropped straight to that cell's y.
                if (TwoNInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum == 0)
                {
                    GameObject newChess = SpawnNewChess(i, false);
                    FallInto(newChess, TwoNInitManager.Instance.ChessArray[i, j]);
                }
            }
        }
    }
    /// <summary>
    /// After a cut, DropChess has shifted the column down by one, so only row 0 is checked and
    /// refilled.
    /// </summary>
    void AddNewWithSccior()
    {
        nodeInActiveNum = 0;
        for (int i = 0; i < TwoNInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            if (TwoNInitManager.Instance.ChessArray[i, 0].GetComponent<Chess>().RealNum == 0)
            {
                GameObject newChess = SpawnNewChess(i, true);
                FallInto(newChess, TwoNInitManager.Instance.ChessArray[i, 0]);
            }
        }
    }
    GameObject SpawnNewChess(int index, bool isScissor)
    {
        // New tiles start 2 world units above the row-0 cell of their column.
        GameObject chess = chessPool.Spawn(new Vector3(TwoNInitManager.Instance.ChessArray[index, 0].transform.position.x,
            TwoNInitManager.Instance.ChessArray[index, 0].transform.position.y + 2, TwoNInitManager.Instance.ChessArray[index, 0].transform.position.z));
        if (!isScissor)
        {
            chess.GetComponent<Chess>().RealNum = RandomChessNumber();
        }
        else
        {
            chess.GetComponent<Chess>().RealNum = GetNeighborNumber(TwoNInitManager.Instance.ChessArray[index, 0]);
        }
        TwoNInitManager.Instance.RefreshChessView(chess);
        chess.transform.localScale = normalScale;
        return chess;
    }
    int RandomChessNumber()
    {
        int chessNumber = -1;
        // Range(0, 100) returns 0–99. Values 0–32 give 2, 33–65 give 4 and 66–99 give 8, so the
        // odds are 33, 33 and 34 percent.
        int percentage = UnityEngine.Random.Range(0, 100);

        if (percentage >= 0 && percentage < 33)
        {
            chessNumber = 2;
        }
        else if (percentage >= 33 && percentage < 66)
        {
            chessNumber = 4;
        }
        else
        {
            chessNumber = 8;
        }

        return chessNumber;
    }

    /// <summary>
    /// Value for a scissors refill: the first neighbor in NeighborList order whose value is below
    /// 10, otherwise the first neighbor's value.
    /// </summary>
    int GetNeighborNumber(GameObject cell)
    {
        Chess chess = cell.GetComponent<Chess>();
        if (HasSmallNumber(chess.NeighborList))
        {
            for (int i = 0; i < chess.NeighborList.Count; i++)
            {
                if (chess.NeighborList[i].GetComponent<Chess>().RealNum < 10)
                {
                    return chess.NeighborList[i].GetComponent<Chess>().RealNum;
                }
            }
        }
        else
        {
            return chess.NeighborList[0].GetComponent<Chess>().RealNum;
        }
        return -1;
    }
    /// <summary>
    /// True when any neighbor holds a value under 10; an empty list gives false.
    /// </summary>
    bool HasSmallNumber(List<GameObject> neighbors)
    {
        for (int i = 0; i < neighbors.Count; i++)
        {
            if (neighbors[i].GetComponent<Chess>().RealNum < 10)
            {
                return true;
            }
        }
        return false;
    }
    void FallInto(GameObject newChess, GameObject target)
    {
        // The tile moves only along y and keeps the column x it was spawned with.
        Tween fallTween = newChess.transform.DOMoveY(target.transform.position.y, 0.2f);

        nodeInActiveNum++;
        fallTween.onComplete = () =>
        {
            CopyChess(target, newChess);
            TwoNInitManager.Instance.RefreshChessView(target);
            chessPool.Despawn(newChess);
            nodeInActiveNum--;
            // Scales reset once the last pending tile of this refill has landed.
            if (nodeInActiveNum == 0)
            {
                ResetAllScales();
            }
            // The full-board check runs on each landing, but it passes only once every empty cell
            // has received its value.
            if (IsBoardFull())//判断游戏失败
            {
                // The game ends when no cell shares its value with any neighbor. Otherwise the
                // board is saved, input is restored and crazy time may start.
                if (IsNoMoveLeft())//游戏失败
                {
                    TwoModeUIManager.Instance.SaveGameResult("ModeTwonInit", "ModeTwonNumber", "ModeTwonScore", "ModeTwonBest", TwoNInitManager.Instance.ChessArray, CalbeTor.Configuration.LEADERBOARD_ID[5]);
                    TwoModeUIManager.Instance.EndGame(TwoNInitManager.Instance.ChessArray);
                }
                else
                {
                    ChessSaveStorage.SaveBoard(TwoNInitManager.Instance.ChessArray, "panel2N.json");
                    TwoModeUIManager.Instance.RecordMaxChessNumber(TwoNInitManager.Instance.ChessArray, "ModeTwonNumber");
                    transform.GetComponent<BoxCollider2D>().enabled = true;
                    GameProgress.GetInstance().IsReady = true;
                    GameProgress.GetInstance().TryStartCrazyTime(GameProgress.Mode.TwoN, TwoModeUIManager.Instance, 0.1f);
                }

            }
        };
    }
    /// <summary>
    /// Restores every board cell to full size after a refill.
    /// </summary>
    void ResetAllScales()
    {
        for (int i = 0; i < TwoNInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < TwoNInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                TwoNInitManager.Instance.ChessArray[i, j].transform.localScale = normalScale;
            }
        }
    }
    /// <summary>
    /// The first cell with RealNum 0 ends the scan with false.
    /// </summary>
    bool IsBoardFull()
    {
        for (int i = 0; i < TwoNInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < TwoNInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (TwoNInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum == 0)
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Returns false at the first cell whose value equals one of its neighbors, since that pair can
    /// start a two-tile chain. Returns true only when no such pair exists.
    /// </summary>
    bool IsNoMoveLeft()
    {
        for (int i = 0; i < TwoNInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < TwoNInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                for (int k = 0; k < TwoNInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().NeighborList.Count; k++)
                {
                    if (TwoNInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum == TwoNInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().NeighborList[k].GetComponent<Chess>().RealNum)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
}
/// <summary>
/// Serializable pair of a tile's number as text and its sprite index.
/// </summary>
[System.Serializable]
public class ChessSave
{
    public string ChessNumber;
    public int chessSpriteNum;
}
