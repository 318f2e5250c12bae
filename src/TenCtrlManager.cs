/*
 * Runs the touch input and tile animation for a make-ten board held in
 * TenInitManager.Instance.ChessArray. A touch starts a chain in chessList, dragging grows or trims
 * it, and release either merges the chain, cancels it, or cuts one tile with the scissor tool.
 * Merged or cut cells are hidden and animated by pooled copies. TryToExplode then slides the
 * remaining tiles down each column, and CreateNewCoroutine drops new tiles into the cells left
 * empty. When the last drop lands, IsNoMoveLeft either ends the game or re-opens input and arms
 * the idle hint that pulses the group it found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using System.Linq;

public class TenCtrlManager : MonoBehaviour
{

    GameObject chessPrefab;
    GameObject particlePrefab;

    /// <summary>
    /// World position of the touch-down while the scissor tool is active; release cuts the tile
    /// under this point, not under the release point.
    /// </summary>
    Vector3 sccior_start_Pos;

    /// <summary>
    /// Background sprite given to every selected tile and to the moving copies of merged tiles.
    /// </summary>
    Sprite chessBg;
    
    /// <summary>
    /// The current chain, in drag order; index 0 is the first tile touched. Release does not clear
    /// it on a merge because the tween callbacks still read it; the next touch-down clears it.
    /// </summary>
    List<GameObject> chessList = new List<GameObject>();

    /// <summary>
    /// Start colour written into each glow particle spawned by SetChessGroupBg.
    /// </summary>
    readonly Color particleColor = new Color(232f / 255, 194 / 255f, 67 / 255f, 1);
    /// <summary>
    /// Size of a selected tile; oldScale is the normal size every tile is reset to.
    /// </summary>
    readonly Vector3 scale = new Vector3(0.8f, 0.8f, 0.8f);
    readonly Vector3 oldScale = Vector3.one;

    /// <summary>
    /// Grid positions (col, row) of the playable group found by the last IsNoMoveLeft call;
    /// PlaySimilarTen pulses them and StopMergePulse resets them.
    /// </summary>
    List<PosIndex> similarList = new List<PosIndex>();

    // 对象池对象名称
    const string chessPoolName = "chessPool";
    const string particlePoolName = "particlePool";

    /// <summary>
    /// pool supplies the moving copies of tiles; particlePool supplies the glow shown at the
    /// chain's end.
    /// </summary>
    GameObjectPool pool;
    GameObjectPool particlePool;
    // 方块移动过渡时间
    const float duration = 0.15f;

    // 与对象池/管理脚本 相关的方法/字段/属性
    #region Pool Part
    void Awake()
    {
        // 在创建对象池之前在Awake()中获取Prefab
        chessPrefab = Resources.Load<GameObject>("Prefabs/chessPrefab");
        particlePrefab = Resources.Load<GameObject>("Prefabs/ChessTwo");
    }
    #endregion

    // 公共字段
    public static TenCtrlManager instance;

    /// <summary>
    /// Idle-hint timer: while playUIDance is set, danceTimer accumulates seconds.
    /// </summary>
    bool playUIDance;
    float danceTimer;

    // Use this for initialization
    void Start()
    {
        instance = this;
        pool = new GameObjectPool(chessPrefab, 5, chessPoolName);
        particlePool = new GameObjectPool(particlePrefab, 5, particlePoolName);

        chessBg = Resources.Load<Sprite>("Sprites/Bg/y");

        // IsNoMoveLeft returns false when a move exists, so the idle hint timer starts only while
        // the board has a playable group.
        if (!IsNoMoveLeft())
            StartUIDance();
    }

    /// <summary>
    /// After 10 idle seconds the hint group starts pulsing once, and the timer is stopped so it
    /// fires only once per idle period.
    /// </summary>
    void Update()
    {
        if (playUIDance)
        {
            danceTimer += Time.deltaTime;
            if (danceTimer > 10)
            {
                PlaySimilarTen();
                StopUIDance();
            }
        }

    }

    void StartUIDance()
    {
        playUIDance = true;
        danceTimer = 0;
    }
    void StopUIDance()
    {
        playUIDance = false;
        danceTimer = 0;
    }

    /// <summary>
    /// Any touch stops the hint timer and the pulse; only a single finger in its Began phase goes
    /// on to select.
    /// </summary>
    private void OnMouseDown()
    {
        StopUIDance();
        StopMergePulse();

        Vector3 v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.touchCount == 1 && Input.GetTouch(0).phase.Equals(TouchPhase.Began))
        {
            OnMoseDownTouch(v3);
        }
    }
    private void OnMoseDownTouch(Vector3 inputVector3)
    {
        // 点击时关闭其他输入
        GameProgress.GetInstance().IsReady = false;
        var toolSelect = GameProgress.GetInstance().CurrentTool;

        switch (toolSelect)
        {
            case GameProgress.ToolSelect.None:
                {
                    // A tile touched here starts a new chain and is scaled to 0.8 under tween id
                    // 0, matching its list index.
                    GameObject chessObj = ChessBoardUtil.GetPieceAt(inputVector3, TenInitManager.Instance.ChessArray);
                    // A touch between tiles starts no chain, so the last one must not linger.
                    chessList.Clear();
                    if (chessObj != null)
                    {
                        chessList.Add(chessObj);
                        SetChessGroupBg(chessObj);

                        Tween tween = chessObj.transform.DOScale(scale, 0.1f).SetId(0);
                    }

                    break;
                }
            case GameProgress.ToolSelect.Sccior:
                sccior_start_Pos = inputVector3;
                break;
            default:
                break;
        }
    }
    // 设置该方块背景
    private void SetChessGroupBg(GameObject chess)
    {
        chess.GetComponentInChildren<SpriteRenderer>().sprite = chessBg;

        // The glow particle is taken from particlePool at the tile's position, so DespawnAt can
        // find it by that position.
        GameObject obj = particlePool.Spawn(chess.transform.position);
        // The glow lives on the spawned object's first child; its colour and material are set on
        // every spawn.
        ParticleSystem ps = obj.transform.GetChild(0).GetComponent<ParticleSystem>();
        var mainModule = ps.main;
        mainModule.startColor = particleColor;
        obj.transform.GetChild(0).GetComponent<Renderer>().material = Resources.Load<Material>("Materials/qq");
        obj.transform.GetChild(0).gameObject.SetActive(true);
        // Clip 0 plays each time a tile joins the chain; merges play clip 1.
        TwoModeUIManager.Instance.PlayOperationClip(0);
    }

    private void OnMouseDrag()
    {
        Vector3 v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.touchCount == 1 && Input.GetTouch(0).phase.Equals(TouchPhase.Moved))
        {
            OnMoseDragTouch(v3);
        }
    }
    /// <summary>
    /// Grows or trims the chain as the finger moves over tiles; only runs without a tool and with a
    /// chain already started.
    /// </summary>
    private void OnMoseDragTouch(Vector3 inputVector3)
    {
        if (GameProgress.GetInstance().CurrentTool != GameProgress.ToolSelect.None) return;
        if (chessList.Count == 0) return;
        //确定连接数字时，移动鼠标作用
        //  防止超过十（用总数算）
        int totalValue = GetTotallValue(chessList);
        // The sum shown is that of the chain before this move's tile is considered.
        TwoModeUIManager.Instance.ShowSumNumber(totalValue, chessBg);
        //获取下一个和目标方块
        GameObject nextTarget = ChessBoardUtil.GetPieceAt(inputVector3, TenInitManager.Instance.ChessArray);
        if (nextTarget == null) return;

        //如果列表中没有下一个目标方块，执行添加操作
        if (chessList.IndexOf(nextTarget) == -1)
        {

            // A first tile of 10 or more can only pair with one adjacent tile of the same value.
            // Example: a 16 accepts a neighbouring 16 as the second tile and nothing after it.
            int first = chessList[0].GetComponent<Chess>().RealNum;
            //如果第一个选择方块值大于10，执行链接操作
            if (first >= 10)
            {
                if (!chessList[0].GetComponent<Chess>().NeighborList.Contains(nextTarget)) return;
                if (chessList.Count != 1) return;
                if (nextTarget.GetComponent<Chess>().RealNum != first) return;

                AddChess(nextTarget);
            }
            else
            {
                // Smaller tiles join only if the sum stays at most 10 and the tile touches the
                // chain's last tile. Example: chain 3+4=7 accepts a 3 (10) but rejects a 4 (11).
                if (!(totalValue + nextTarget.GetComponent<Chess>().RealNum <= 10)) return;
                if (!chessList[chessList.Count - 1].GetComponent<Chess>().NeighborList.Contains(nextTarget)) return;

                AddChess(nextTarget);
            }
        }
        else
        {
            // Moving back onto a tile already in the chain drops every tile after it. Example:
            // chain [a,b,c,d] and a touch on b removes d, then c.
            for (int i = 0; i < chessList.Count; i++)
            {
                if (nextTarget != chessList[i]) continue;

                for (int j = chessList.Count - 1; j > i; j--)
                {
                    chessList[j].transform.localScale = oldScale;

                    TenInitManager.Instance.RefreshChessView(chessList[j]);

                    particlePool.DespawnAt(chessList[j].transform.position);
                    chessList.Remove(chessList[j]);
                    // Tween ids equal list indices, so id j is the scale tween of the tile being
                    // removed.
                    if (DOTween.IsTweening(j))
                        DOTween.Kill(j);
                }

                break;
            }
        }
    }
    //获取总值
    private int GetTotallValue(List<GameObject> chessList)
    {
        if (chessList.Count == 0)
            return 0;
        int totalValue = 0;
        foreach (var item in chessList)
        {
            totalValue += item.GetComponent<Chess>().RealNum;
        }
        return totalValue;
    }
    /// <summary>
    /// Moves the glow from the old chain end to the new tile and scales the new tile under a tween
    /// id equal to its list index.
    /// </summary>
    private void AddChess(GameObject next)
    {
        int chessLastIndex = chessList.Count - 1;
        particlePool.DespawnAt(chessList[chessLastIndex].transform.position);
        chessList.Add(next);
        SetChessGroupBg(next);

        next.transform.DOScale(scale, 0.1f).SetId(chessLastIndex + 1);
    }
    /// <summary>
    /// 鼠标松开释放时所作的作用
    /// </summary>
    private void OnMouseUp()
    {
        // The hint timer restarts on every release; a touch with more than one finger reaches no
        // further.
        StartUIDance();

        if (Input.touchCount == 1 && Input.GetTouch(0).phase.Equals(TouchPhase.Ended))
        {
            OnMouseUpTouch();
        }
    }
    private void OnMouseUpTouch()
    {
        // All glows are returned to the pool on release.
        particlePool.DespawnAll();

        GameProgress.ToolSelect toolSelect = GameProgress.GetInstance().CurrentTool;
        {
            switch (toolSelect)
            {
                case GameProgress.ToolSelect.None:

                    TwoModeUIManager.Instance.HideSumNumber();

                    switch (chessList.Count)
                    {
                        case 0:
                            GameProgress.GetInstance().IsReady = true;
                            break;
                        // A single tile is deselected and input reopens.
                        case 1:

                            GameProgress.GetInstance().IsReady = true;
                            chessList[0].transform.localScale = oldScale;
                            TenInitManager.Instance.RefreshChessView(chessList[0]);
                            chessList.Remove(chessList[0]);

                            if (DOTween.IsTweening(0))
                                DOTween.Kill(0);
                            break;
                        default:
                            {
                                GameObject first = chessList[0];
                                //如果是两个相同大数方块触发
                                if (first.GetComponent<Chess>().RealNum >= 10)
                                {
                                    // Disabling this collider stops further OnMouse events until
                                    // ChessMove re-enables it after the refill.
                                    transform.GetComponent<BoxCollider2D>().enabled = false;

                                    GameObject clone = CloneFromPool(chessList[0]);
                                    clone.GetComponentInChildren<SpriteRenderer>().sprite = chessBg;
                                    ResetTransform(chessList[0], clone);
                                    clone.transform.DOMove(chessList[1].transform.position, duration)
                                        .onComplete = () =>
                                        {
                                            pool.Despawn(clone);
                                            clone.transform.localScale = oldScale;
                                            chessList[1].transform.localScale = oldScale;
                                            // The second tile takes the doubled value. Example:
                                            // two 20s leave a 40.
                                            int start = chessList[1].GetComponent<Chess>().RealNum;
                                            int end = start + start;
                                            chessList[1].GetComponent<Chess>().RealNum = end;
                                            TenInitManager.Instance.RefreshChessView(chessList[1]);
                                            int multiple = 1;
                                            if (GameProgress.GetInstance().CrazyTimeElapsed > 0)
                                            {
                                                multiple = 2;
                                            }
                                            // The score is the merged value, doubled again while
                                            // crazy time runs. Example: 16 doubles to 32, or 64
                                            // in crazy time.
                                            end = start * 2 * multiple;
                                            GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.MakeTen, TwoModeUIManager.Instance, end);//双倍计算
                                            TwoModeUIManager.Instance.ShowScorePop(chessList[1], end, multiple);
                                            TwoModeUIManager.Instance.AddScore("ModeTenScore", "ModeTenBest", CalbeTor.Configuration.LEADERBOARD_ID[4], end);
                                            TryToExplode(false);
                                            TwoModeUIManager.Instance.PlayOperationClip(1);
                                        };
                                }
                                else //和为十触发
                                {
                                    // A chain summing to exactly 10 merges; a shorter sum cancels
                                    // and restores every tile.
                                    int totalTen = GetTotallValue(chessList);
                                    if (totalTen == 10)
                                    {
                                        transform.GetComponent<BoxCollider2D>().enabled = false;
                                        // Every tile but the last sends a copy one step along the
                                        // chain. The last tile stays as the merge target.
                                        for (int i = 0; i < chessList.Count - 1; i++)
                                        {
                                            MoveTweenShaking(chessList[i], i);
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < chessList.Count; i++)
                                        {
                                            chessList[i].transform.localScale = oldScale;
                                            TenInitManager.Instance.RefreshChessView(chessList[i]);
                                            if (DOTween.IsTweening(i))
                                                DOTween.Kill(i);
                                        }

                                        chessList.Clear();
                                        GameProgress.GetInstance().IsReady = true;
                                    }
                                }
                                break;
                            }
                    }

                    break;

                // 剪刀方法
                case GameProgress.ToolSelect.Sccior:
                    // Cutting uses the tile under the touch-down point; an empty spot there ends
                    // release handling without a cut.
                    var targetObj = ChessBoardUtil.GetPieceAt(sccior_start_Pos, TenInitManager.Instance.ChessArray);
                    if (targetObj == null) return;

                    // The tool is cleared so each scissor selection cuts one tile.
                    GameProgress.GetInstance().CurrentTool = GameProgress.ToolSelect.None;
                    transform.GetComponent<BoxCollider2D>().enabled = false;
                    GameObject cloneSccior = CloneFromPool(targetObj);
                    ResetTransform(targetObj, cloneSccior);

                    // The cut tile's copy shrinks to nothing over 0.2 s; completion frees the copy
                    // and starts the column fall with scissor-style refill values.
                    var tween = cloneSccior.transform.DOScale(Vector3.zero, 0.2f);
                    tween.onComplete = () =>
                    {
                        pool.Despawn(cloneSccior);

                        TwoModeUIManager.Instance.ApplyScissorUse("ModeTenSccior");

                        TryToExplode(true);
                    };
                    // Runs on every update step of the shrink tween, replaying the clip while the
                    // Sound preference is 1.
                    tween.onUpdate = delegate
                    {
                        if (PlayerPrefs.GetInt("Sound") == 1)
                        {
                            TwoModeUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/putoff");
                            TwoModeUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().Play();
                        }
                    };
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 对象池中取出备用(返回副本对象)
    /// </summary>
    /// <returns></returns>
    private GameObject CloneFromPool(GameObject original)
    {
        // The grid cell is hidden and a pooled copy with the same data stands in for it. The
        // hidden cell counts as empty for TryToExplode and IsAllCellsActive.
        GameObject clone = pool.Spawn(original.transform.position);
        ChessData(original, clone);
        original.SetActive(false);
        return clone;
    }
    /// <summary>
    /// 重置缩放大小
    /// </summary>
    /// <param name="originalChess"></param>
    /// <param name="cloneChess"></param>
    private void ResetTransform(GameObject originalChess, GameObject cloneChess)
    {
        // The cell returns to normal size while its copy keeps the selected 0.8 size.
        originalChess.transform.localScale = oldScale;
        cloneChess.transform.localScale = scale;
    }
    /// <summary>
    /// 为池中副本赋值
    /// </summary>
    /// <param name="origial">原本数据</param>
    /// <param name="cloneDest">拷贝对象</param>
    private void ChessData(GameObject origial, GameObject cloneDest)
    {
        // Used in both directions: cell to copy when a tile starts moving, copy to cell when it
        // lands.
        var cloneChess = cloneDest.GetComponent<Chess>();
        cloneChess.RealNum = origial.GetComponent<Chess>().RealNum;
        cloneChess.ShowNum = origial.GetComponent<Chess>().ShowNum;
        cloneChess.SpriteNumber = origial.GetComponent<Chess>().SpriteNumber;
        cloneDest.GetComponentInChildren<TextMesh>().fontSize = origial.GetComponentInChildren<TextMesh>().fontSize;

        // 刷新方块显示
        TenInitManager.Instance.RefreshChessView(cloneDest);
    }
    private void MoveTweenShaking(GameObject original, int index)
    {
        GameObject clone = CloneFromPool(original);

        ResetTransform(original, clone);

        clone.GetComponentInChildren<SpriteRenderer>().sprite = chessBg;

        // Copies start one after another. Example: in a chain of 3, copy 0 moves at 0 to 0.15 s
        // and copy 1 at 0.15 to 0.30 s, both ending on the next tile.
        clone.transform.DOMove(chessList[index + 1].transform.position, duration)
            .SetDelay(index * duration)
            .onComplete = delegate
            {
                CompleteMoveChess(clone, index);
            };
    }
    /// <summary>
    /// 方块移动完毕后
    /// </summary>
    /// <param name="cloneObj"></param>
    /// <param name="index"></param>
    private void CompleteMoveChess(GameObject cloneObj, int index)
    {
        // Each arriving copy returns to the pool, but only the arrival at the chain's last tile
        // scores and starts the fall.
        pool.Despawn(cloneObj);
        cloneObj.transform.localScale = oldScale;

        // Only the clone arriving at the last tile of the chain scores. That tile becomes 10 and
        // the score is 10, or 20 during crazy time.
        if ((index + 1) == chessList.Count - 1)
        {
            int score = 10;

            // 播放音效
            TwoModeUIManager.Instance.PlayOperationClip(1);

            // The chain length is taken before scoring and passed to the score effect.
            int count = chessList.Count;

            chessList[index + 1].transform.localScale = oldScale;
            chessList[index + 1].GetComponent<Chess>().RealNum = score;

            TenInitManager.Instance.RefreshChessView(chessList[index + 1]);

            // 双倍机制
            int multiple = 1;
            if (GameProgress.GetInstance().CrazyTimeElapsed > 0)
            {
                multiple = 2;
            }
            score *= multiple;

            // 累加分数
            GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.MakeTen, TwoModeUIManager.Instance, score);

            // The mode score effect plays only while the round is not yet passed.
            bool roundPassed = GameProgress.GetInstance().IsRoundPassed(GameProgress.Mode.MakeTen);
            if (roundPassed == false)
            {
                TwoModeUIManager.Instance.PlayModeScoreEffect(count);
            }

            //展示得分动画
            TwoModeUIManager.Instance.ShowScorePop(chessList[index + 1], score, multiple);

            //刷新分数排行榜
            //  尝试更新分数
            TwoModeUIManager.Instance.AddScore("ModeTenScore", "ModeTenBest", CalbeTor.Configuration.LEADERBOARD_ID[4], score);
            TryToExplode(false);
        }
    }
    
    /// <summary>
    /// 检测产生爆炸
    /// </summary>
    private void TryToExplode(bool isSccior)
    {
        // Closes column gaps: each column is scanned from its highest row index up to 0, pulling
        // the nearest visible tile with a lower row index into each hidden cell. Row 0 is the one
        // new tiles spawn above.
        _chessCount = 0;
        for (int i = 0; i < TenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = TenInitManager.Instance.ChessArray.GetLength(1) - 1; j > -1; j--)
            {
                // A hidden cell in row 0 has nothing above it and is left for the refill.
                if (!TenInitManager.Instance.ChessArray[i, j].activeInHierarchy && j != 0)//如果是空方块时
                {
                    for (int k = j; k > -1; k--)
                    {
                        if (TenInitManager.Instance.ChessArray[i, k].activeInHierarchy)
                        {
                            // The source is hidden at once, so the scan finds it empty and fills
                            // it in turn. Example: rows 0 to 3 with row 3 hidden fill 3 from 2, 2
                            // from 1, 1 from 0, and leave 0 empty.
                            ClearAndReLoadChess(TenInitManager.Instance.ChessArray[i, k], TenInitManager.Instance.ChessArray[i, j]);
                            break;
                        }
                    }
                }
            }
        }

        StartCoroutine(CreateNewCoroutine(isSccior));
    }
    private void ClearAndReLoadChess(GameObject orginalChess, GameObject targetChess)
    {
        var cloneChess = CloneFromPool(orginalChess);
        // Falling copies are shown at full size even when the spawned object is not.
        if (cloneChess.transform.localScale != oldScale)
        {
            cloneChess.transform.localScale = oldScale;
        }
        // The target cell stays hidden until its copy lands and ChessConvert fills it.
        cloneChess.transform.DOMove(targetChess.transform.position, duration)
            .onComplete = () =>
            {
                ChessConvert(targetChess, cloneChess);
            };
    }
    private void ChessConvert(GameObject targetObj, GameObject chess)
    {
        ChessData(chess, targetObj);
        targetObj.SetActive(true);
        chess.transform.localScale = oldScale;
        pool.Despawn(chess);
    }
    /// <summary>
    /// Number of refill drops still in flight; when ChessMove brings it to zero, every tile's scale
    /// is reset.
    /// </summary>
    private int _chessCount;

    IEnumerator CreateNewCoroutine(bool isSccior)
    {
        // Waiting twice the move duration lets the column-fall copies land and show their cells
        // first. Only cells still hidden get a new tile.
        yield return new WaitForSeconds(duration * 2);

        _chessCount = 0;
        for (int i = 0; i < TenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < TenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (!TenInitManager.Instance.ChessArray[i, j].activeInHierarchy)
                {
                    GameObject newChess;
                    if (!isSccior)
                    {
                        newChess = CreatChessAtTop(i);

                    }
                    else
                    {
                        newChess = CreatChessAtTop(i, true);
                    }

                    _chessCount++;
                    DropChess(newChess, TenInitManager.Instance.ChessArray[i, j]);
                }
            }
        }
    }
    /// <summary>
    /// 在第i列顶上生成新方块
    /// </summary>
    private GameObject CreatChessAtTop(int i, bool isSccior = false)
    {
        // New tiles appear 2 units above the column's row-0 cell and fall straight down.
        Vector3 topPos = new Vector3(TenInitManager.Instance.ChessArray[i, 0].transform.position.x,
            TenInitManager.Instance.ChessArray[i, 0].transform.position.y + 2, TenInitManager.Instance.ChessArray[i, 0].transform.position.z);

        GameObject cObj = pool.Spawn(topPos);

        // 数字生成规则
        if (isSccior)
        {
            // After a cut, the value is chosen from the neighbours of the column's row-0 cell.
            int newValue = GetMinValueNum(TenInitManager.Instance.ChessArray[i, 0]);
            cObj.GetComponent<Chess>().RealNum = newValue;
        }
        else
        {
            // Range(1, 8) gives 1 to 7, and a 7 is lowered by 0, 1 or 2. Out of 21, values 1 to 4
            // get 3 each, 5 and 6 get 4 each, and 7 gets 1.
            int newValue = UnityEngine.Random.Range(1, 8);
            if (newValue == 7)
            {
                int o = UnityEngine.Random.Range(0, 3);
                newValue -= o;
            }
            cObj.GetComponent<Chess>().RealNum = newValue;
        }

        // 必须再次刷新方块显示
        TenInitManager.Instance.RefreshChessView(cObj);

        return cObj;
    }
    /// <summary>
    /// Picks a value that can form a move with the given cell's neighbours. Cases are tried in
    /// order: a neighbour from 3 to 7, then a neighbour below 3 plus one of its neighbours, then
    /// the smallest neighbour.
    /// </summary>
    private int GetMinValueNum(GameObject item)
    {
        Chess chess = item.GetComponent<Chess>();

        // 是否有小于十的方块
        if (IsHaveNumberLess10(chess.NeighborList))
        {
            //有三到七之内的数
            if (IsHaveNumberBetween3And7(chess.NeighborList))
            {
                for (int i = 0; i < chess.NeighborList.Count; i++)
                {
                    var neighborChess = chess.NeighborList[i].GetComponent<Chess>();
                    if (neighborChess.RealNum >= 3 && neighborChess.RealNum <= 7)
                    {
                        // The first neighbour from 3 to 7 gets its complement. Example: a 4 gives
                        // 6.
                        return 10 - neighborChess.RealNum;
                    }
                }
                return -1;
            }
            else
            {
                for (int i = 0; i < chess.NeighborList.Count; i++)
                {
                    var neighborChess = chess.NeighborList[i].GetComponent<Chess>();
                    if (neighborChess.RealNum < 3)
                    {
                        int firstValue = neighborChess.RealNum;
                        for (int j = 0; j < neighborChess.NeighborList.Count; j++)
                        {
                            var chess_Second = neighborChess.NeighborList[j].GetComponent<Chess>();
                            // A small neighbour and one of its own neighbours summing to at most 7
                            // get the remaining amount. Example: 2 and 4 give 4.
                            if (chess_Second.RealNum + firstValue <= 7)
                            {
                                return 10 - firstValue - chess_Second.RealNum;
                            }
                        }
                    }
                }
                // No pair fits, or the neighbours below ten are 8s and 9s: the smallest neighbour
                // gets its complement to ten. Example: 8 and 9 give 2.
                return 10 - chess.NeighborList.Min(n => n.GetComponent<Chess>().RealNum);
            }
        }
        else
        {
            // With every neighbour at 10 or more, the smallest value is returned so it can pair.
            // Example: 20 and 40 give 20.
            int minValue = chess.NeighborList[0].GetComponent<Chess>().RealNum;
            for (int i = 1; i < chess.NeighborList.Count; i++)
            {
                if (chess.NeighborList[i].GetComponent<Chess>().RealNum < minValue)
                {
                    minValue = chess.NeighborList[i].GetComponent<Chess>().RealNum;
                }
            }
            return minValue;
        }
    }
    private bool IsHaveNumberLess10(List<GameObject> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GetComponent<Chess>().RealNum < 10)
            {
                return true;
            }
        }
        return false;
    }
    private bool IsHaveNumberBetween3And7(List<GameObject> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GetComponent<Chess>().RealNum >= 3 && list[i].GetComponent<Chess>().RealNum <= 7)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 有掉落下来的方块
    /// </summary>
    /// <param name="cloneObj"></param>
    /// <param name="targetObj"></param>
    private void DropChess(GameObject cloneObj, GameObject targetObj)
    {
        // Only Y is tweened; the new tile keeps its column's X.
        cloneObj.transform.DOMoveY(targetObj.transform.position.y, duration)
            .onComplete = () =>
            {
                ChessMove(cloneObj, targetObj);
            };
    }
    /// <summary>
    /// Each landing copies the data into its cell and shows it. Only the landing that leaves no
    /// hidden cell runs the end-of-turn checks.
    /// </summary>
    private void ChessMove(GameObject clone, GameObject targetObj)
    {
        ChessData(clone, targetObj);

        targetObj.SetActive(true);

        pool.Despawn(clone);

        if (IsAllCellsActive())
        {
            // The scan found no playable group, so the game ends.
            if (IsNoMoveLeft())
            {
                TwoModeUIManager.Instance.SaveGameResult("ModeTenInit", "ModeTenNumber", "ModeTenScore", "ModeTenBest", TenInitManager.Instance.ChessArray, CalbeTor.Configuration.LEADERBOARD_ID[4]);
                TwoModeUIManager.Instance.EndGame(TenInitManager.Instance.ChessArray);
                StopUIDance();
            }
            else
            {
                // With a move available, the board is saved, input reopens, the hint timer
                // restarts and crazy time may start.
                ChessSaveStorage.SaveBoard(TenInitManager.Instance.ChessArray, "panel10.json");
                TwoModeUIManager.Instance.RecordMaxChessNumber(TenInitManager.Instance.ChessArray, "ModeTenNumber");
                transform.GetComponent<BoxCollider2D>().enabled = true;

                GameProgress.GetInstance().IsReady = true;

                StartUIDance();

                GameProgress.GetInstance().TryStartCrazyTime(GameProgress.Mode.MakeTen, TwoModeUIManager.Instance, 0.1f);
            }
        }


        _chessCount--;

        // The last drop to land resets every tile to normal size.
        if (_chessCount == 0)
        {
            ResetChessTransform();
        }
    }

    // 工具方法
    static bool IsAllCellsActive()
    {
        for (int i = 0; i < TenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < TenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (!TenInitManager.Instance.ChessArray[i, j].activeInHierarchy)
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Linear search of the grid for an object; (-1, -1) when it is not in the grid.
    /// </summary>
    private void GetIndex(GameObject item, out int indexOut_I, out int indexOut_J)
    {
        for (int i = 0; i < TenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < TenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (TenInitManager.Instance.ChessArray[i, j] == item)
                {
                    indexOut_I = i;
                    indexOut_J = j;
                    return;
                }
            }
        }
        indexOut_I = -1;
        indexOut_J = -1;
    }
    /// <summary>
    /// 在停止掉落方块后重置所有方块缩放
    /// </summary>
    private void ResetChessTransform()
    {
        for (int i = 0; i < TenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < TenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                TenInitManager.Instance.ChessArray[i, j].transform.localScale = oldScale;
            }
        }
    }

    /// <summary>
    /// 检查方块是否存在数值相同的相邻方块
    /// </summary>
    /// <returns></returns>
    private bool CompareToRightBottomSimilar(GameObject chess, out int outI, out int outJ)
    {
        // Checks every entry of NeighborList in order; the first one with an equal value wins and
        // its grid index is returned.
        int firstScore = chess.GetComponent<Chess>().RealNum;
        // 遍历相邻方块，寻找数值相同的方块
        for (int i = 0; i < chess.GetComponent<Chess>().NeighborList.Count; i++)
        {
            int temp = chess.GetComponent<Chess>().NeighborList[i].GetComponent<Chess>().RealNum;
            if (firstScore == temp)
            {
                GetIndex(chess.GetComponent<Chess>().NeighborList[i], out outI, out outJ);
                return true;
            }
        }

        outI = -1;
        outJ = -1;
        return false;
    }
    /// <summary>
    /// 递归算法
    /// </summary>
    private void GetMakeTen(GameObject next, List<GameObject> group)
    {
        // 获取和为十的数字
        var totalValue = GetTotallValue(group);

        // Depth-first search that grows group into a chain of adjacent cells summing to exactly
        // 10. Each call's next is a neighbour of group's last cell. Example: 3, then a
        // neighbouring 4 (7), then a 3 next to that reaches 10.
        if (totalValue == 10)
        {
            return;
        }

        // 如果下一个方块值开始和之前链表相同
        if (group.Contains(next))
        {
            var last = group[group.Count - 1];
            for (int i = 0; i < last.GetComponent<Chess>().NeighborList.Count; i++)
            {
                if (last.GetComponent<Chess>().NeighborList[i] == next)
                {
                    if (i + 1 <= last.GetComponent<Chess>().NeighborList.Count - 1)
                    {
                        GetMakeTen(last.GetComponent<Chess>().NeighborList[i + 1], group);
                    }
                }
            }
        }
        else
        {
            // 防止当前组合超过10,直接加下一个方块
            int itemValue = next.GetComponent<Chess>().RealNum;
            // A cell that would push the sum past 10 is skipped the same way.
            if ((totalValue + itemValue) > 10)
            {
                var last = group[group.Count - 1];
                for (int i = 0; i < last.GetComponent<Chess>().NeighborList.Count; i++)
                {
                    if (last.GetComponent<Chess>().NeighborList[i] == next)
                    {
                        if (i + 1 <= last.GetComponent<Chess>().NeighborList.Count - 1)
                        {
                            GetMakeTen(last.GetComponent<Chess>().NeighborList[i + 1], group);
                        }
                    }
                }
            }
            else if ((totalValue + itemValue) == 10)
            {
                group.Add(next);
            }
            else
            {
                // Below ten the cell joins the group and the search recurses through each of its
                // neighbours. A branch that does not reach ten is taken out again, so the group
                // stays a chain.
                group.Add(next);
                for (int i = 0; i < next.GetComponent<Chess>().NeighborList.Count; i++)
                {
                    GetMakeTen(next.GetComponent<Chess>().NeighborList[i], group);
                }
                if (GetTotallValue(group) != 10)
                {
                    group.Remove(next);
                }
            }
        }
    }
    /// <summary>
    /// 停止能够做十的方块
    /// </summary>
    public void StopMergePulse()
    {
        // Kills each looping pulse and returns its cell to normal size.
        for (int i = 0; i < ListTween.Count; i++)
        {
            ListTween[i].Kill();
            // The pulse stops at full size (ListTween follows similarList's order).
            TenInitManager.Instance.ChessArray[similarList[i].col, similarList[i].row].transform.localScale = oldScale;
        }
        ListTween.Clear();
    }

    /// <summary>
    /// 播放所有能够做十的方块
    /// </summary>
    void PlaySimilarTen()
    {
        for (int i = 0; i < similarList.Count; i++)
        {
            var pos = similarList[i];
            GameObject item = TenInitManager.Instance.ChessArray[pos.col, pos.row];

            //LoopType.Yoyo在循环完成后,得到的值与打开Tween时相同(双程 "pingpong" 循环)
            var tween = item.transform.DOScale(Vector3.one * 0.9f, 0.6f).SetAutoKill(false).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            ListTween.Add(tween);
        }
    }
    List<Tweener> ListTween = new List<Tweener>();

    /// <summary>
    /// 判断底部池子是否代表死亡(先判断两数之和大于十的情况，再向横纵取数大于十的情况)
    /// </summary>
    private bool IsNoMoveLeft()
    {
        // Returns false as soon as a move is found, leaving its cells in similarList. Returns true
        // only after every cell has been tried.
        similarList.Clear();
        // 遍历池子
        for (int i = 0; i < TenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < TenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                int first = TenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum;
                // Cells of 10 or more only count as a move with an equal neighbour, as in the drag
                // rules.
                if (first >= 10)
                {
                    // 判断消掉方块的动作是否可行
                    if (CompareToRightBottomSimilar(TenInitManager.Instance.ChessArray[i, j], out int outI, out int outJ))
                    {
                        var item = TenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>();
                        similarList.Add(new PosIndex(i, j));
                        similarList.Add(new PosIndex(outI, outJ));

                        return false;
                    }
                }
                else
                {
                    // 保存上轮方块
                    List<GameObject> lastList = new List<GameObject>();

                    // 加入当前方块
                    lastList.Add(TenInitManager.Instance.ChessArray[i, j]);

                    // A search is run from the cell through each neighbour in turn until one ends
                    // at exactly 10.
                    for (int k = 0; k < TenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().NeighborList.Count; k++)
                    {
                        GetMakeTen(TenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().NeighborList[k], lastList);
                        var totalValue = GetTotallValue(lastList);

                        if (totalValue == 10)
                        {
                            // 当前集合内方块下标
                            for (int item = 0; item < lastList.Count; item++)
                            {
                                var chess = lastList[item].GetComponent<Chess>();
                                GetIndex(lastList[item], out int out_I, out int out_J);
                                // Every cell of the found chain is recorded for the hint pulse.
                                similarList.Add(new PosIndex(out_I, out_J));
                            }

                            return false;
                        }
                        else // 如果没有，就在下一轮判断前回复
                        {
                            // Trimming lastList back to its first element restores the starting
                            // cell before the next neighbour is tried.
                            lastList.RemoveRange(1, lastList.Count - 1);
                        }
                    }
                }
            }
        }
        // 没有可行方块
        return true;
    }
}
