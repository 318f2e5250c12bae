/*
 * Handles touch input for a board where a tile can be dragged onto an adjacent tile with the same
 * RealNum to merge them. A press picks and highlights the held tile. Dragging highlights a valid
 * neighbour as the target, and release either starts the merge or restores the board. A merge
 * slides a pooled clone onto the target and doubles the target. Then RemovalFunction2 refills the
 * emptied column from above and checks whether any move remains. The scissors tool instead removes
 * the tapped tile and refills its column, and moveChess/lastChess/nowChess carry the selection
 * between the press, drag and release handlers.
 */
using UnityEngine;
using DG.Tweening;
using CalbeTor;

public class TwoCtrlManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check, so it refers to whichever instance awoke last.
    /// </summary>
    public static TwoCtrlManager Instance;

    public GameObject ChessPrefab;

    public GameObject ParticlePrefab;

    /// <summary>
    /// 卡片物件池
    /// </summary>
    GameObjectPool chessPool;
    const string chessPoolID = "chessPool";

    /// <summary>
    /// 卡片特效物件池
    /// </summary>
    GameObjectPool particlePool;
    const string particlePoolID = "particlePool";

    /// <summary>
    /// 目前移動的卡片
    /// </summary>
    GameObject moveChess;

    /// <summary>
    /// 檢查目前位置的卡片
    /// </summary>
    GameObject nowChess;

    /// <summary>
    /// 上次檢查的卡片
    /// </summary>
    GameObject lastChess;

    /// <summary>
    /// 重新載入圖片用的路徑(y的圖片)
    /// </summary>
    const string chessYPath = "Sprites/BG/y";
    /// <summary>
    /// 用來做顏色比較
    /// </summary>
    Sprite chessY;

    /// <summary>
    /// Particle start colour used together with the chessY sprite whenever a tile is highlighted.
    /// </summary>
    readonly Color Y_ColorCode = new Color(232f/255f, 194f/255f, 67f/255f, 1f);

    /// <summary>
    /// 按下滑鼠後記錄滑鼠那一點
    /// </summary>
    Vector3 scissorPos;

    /// <summary>
    /// Scale for the held tile and the hovered target, reached by a 0.1 s tween and undone by
    /// setting NORMAL_SIZE directly.
    /// </summary>
    readonly Vector3 PRESSED_SIZE = new Vector3(0.8f, 0.8f, 0.8f);

    readonly Vector3 NORMAL_SIZE = new Vector3(1f, 1f, 1f);

    /// <summary>
    /// 保留連鎖中的最大值，避免影響移動/合併音效
    /// </summary>
    bool hoverSoundPlayed;
    void Awake()
    {
        Instance = this;

        // Both pools are built in Awake so they exist before Start and before any touch callback
        // spawns from them.
        chessPool = new GameObjectPool(ChessPrefab, 5, chessPoolID);
        particlePool = new GameObjectPool(ParticlePrefab, 2, particlePoolID);
    }

    void Start()
    {
        // chessY is both the highlight sprite and a marker: the drag scans find highlighted tiles
        // by comparing each tile's sprite with this reference.
        chessY = Resources.Load<Sprite>(chessYPath);

    }

    //判斷拖曳範圍與卡片
    void OnMouseDown()
    {
        // Unity raises OnMouseDown only over this object's collider, which is why the code
        // disables BoxCollider2D during animations to stop new presses.
        Vector3 mouseDownPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // Only single-finger touches go on; on a device with no touch, such as a desktop mouse,
        // touchCount is 0 and nothing happens.
        if(Input.touchCount == 1)
        {
            //點到卡片
            if(Input.GetTouch(0).phase ==TouchPhase.Began)
            {
                LetMeSeeSeeAboutTouch(mouseDownPos);
            }
        }
    }

    void OnMouseDrag()
    {
        Vector3 mouseDragPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        if(Input.touchCount == 1)
        {
            //拖動中
            if(Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Only the Moved phase updates the target, so a finger resting still changes
                // nothing.
                CheckChessDrag(mouseDragPos);
            }
        }
    }

    void OnMouseUp()
    {
        if(Input.touchCount == 1)
        {
            //放開卡片
            if(Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                OnMouseUpLogic();
            }
        }
    }

    /// <summary>
    /// 碰觸點
    /// </summary>
    /// <param name="touchPoint"></param>
    void LetMeSeeSeeAboutTouch(Vector3 touchPoint)
    {
        // With no tool the touch picks the tile to move; with scissors it only records the point,
        // and the removal waits for release.
        if( GameProgress.GetInstance().CurrentTool 
            == GameProgress.ToolSelect.None)
        {
            // Between tiles this gives null, and the drag and release handlers then skip all merge
            // logic.
            moveChess = ChessBoardUtil.GetPieceAt(touchPoint, TwoInitManager.Instance.ChessArray);
            if(moveChess == null)
            {
                return;
            }

            SetColorAndLayer(moveChess, chessY, Y_ColorCode);
            // Id -1 marks the held tile's press tween so ChessMoveEffect and OnMouseUpLogic can
            // kill it before resetting its scale.
            moveChess.transform.DOScale(PRESSED_SIZE, 0.1f).SetId(-1);
            GameProgress.GetInstance().IsReady = false;
        }
        else
        {
            if(GameProgress.GetInstance().CurrentTool 
            == GameProgress.ToolSelect.Sccior)
            {
                // OnMouseUpLogic looks up the tile at this press point, not where the finger
                // lifts.
                scissorPos = touchPoint;
            }
        }
        
    }
    
    void SetColorAndLayer(GameObject chess, Sprite chessSprite, Color particleColor)
    {
        // Particles sit at the tile's position, and the pool later finds them by position
        // (DespawnAt, IsActiveAt), so a highlight is identified by where its tile sits.
        GameObject chessParticle = particlePool.Spawn(chess.transform.position);

        chess.GetComponentInChildren<SpriteRenderer>().sprite = chessSprite;

        // The colour goes on the first child's particle system before that child is activated.
        ParticleSystem particle = chessParticle.transform.GetChild(0).GetComponentInChildren<ParticleSystem>();

        ParticleSystem.MainModule settings = particle.main;

        settings.startColor = particleColor;

        chessParticle.transform.GetChild(0).gameObject.SetActive(true);

        TwoUIManager.Instance.PlayOperationClip(0);
    }

    /// <summary>
    /// 檢查卡片拖曳
    /// </summary>
    /// <param name="touchPoint"></param>
    void CheckChessDrag(Vector3 touchPoint)
    {
        if( GameProgress.GetInstance().CurrentTool 
            == GameProgress.ToolSelect.None
            && moveChess != null)
        {
            nowChess = ChessBoardUtil.GetPieceAt(touchPoint, TwoInitManager.Instance.ChessArray);
            if(nowChess != null)
            {
                // Dragging back onto the held tile cancels the target: both trackers clear, the
                // hover sound is re-armed and every other highlighted tile is restored.
                if(nowChess == moveChess)
                {
                    hoverSoundPlayed = false;
                    nowChess = null;
                    lastChess = null;

                    //將周圍變成1倍
                    for(int i = 0; i < TwoInitManager.Instance.ChessArray.GetLength(0); i++)
                    {
                        for(int j = 0; j < TwoInitManager.Instance.ChessArray.GetLength(1); j++)
                        {
                            // The held tile is excluded so it keeps its highlight while the finger
                            // is still down.
                            if(TwoInitManager.Instance.ChessArray[i,j].GetComponentInChildren<SpriteRenderer>().sprite == chessY
                                && TwoInitManager.Instance.ChessArray[i,j] != moveChess)
                            {
                                // Killing the tile's named tween first stops a running DOScale
                                // from shrinking it again after the scale reset below.
                                if(DOTween.IsTweening(TwoInitManager.Instance.ChessArray[i, j].name))
                                {
                                    DOTween.Kill(TwoInitManager.Instance.ChessArray[i, j].name);
                                }
                                particlePool.DespawnAt(TwoInitManager.Instance.ChessArray[i,j].transform.position);
                                TwoInitManager.Instance.ChessArray[i,j].transform.localScale = NORMAL_SIZE;
                                TwoInitManager.Instance.UpdateSprite(TwoInitManager.Instance.ChessArray[i,j]);
                            }
                        }
                    }
                }

                else if(CheckNeighbor(nowChess)) //檢查如果目前卡片是移動的旁邊
                {
                    // A same-valued neighbour becomes lastChess, the tile a release will merge
                    // into; moving from one valid neighbour to another unhighlights the previous
                    // one.
                    if(lastChess == null)
                    {
                        lastChess = nowChess;
                    }
                    else if(lastChess != null && lastChess != nowChess)
                    {
                        particlePool.DespawnAt(lastChess.transform.position);
                        if( DOTween.IsTweening(lastChess.name))
                        {
                            DOTween.Kill(lastChess.name);
                        }
                        lastChess.transform.localScale = NORMAL_SIZE;
                        TwoInitManager.Instance.UpdateSprite(lastChess);

                        lastChess = nowChess;
                    }

                    // Clip 0 plays once per hover sequence, until the drag returns to moveChess
                    // and clears the flag.
                    if(!hoverSoundPlayed)
                    {
                        hoverSoundPlayed = true;
                        TwoUIManager.Instance.PlayOperationClip(0);
                    }
                    

                    // A particle already at nowChess means it is highlighted, so repeated Moved
                    // events over the same tile don't respawn particles or restart the tween.
                    if(!particlePool.IsActiveAt(nowChess.transform.position))
                    {
                        SetColorAndLayer(nowChess, chessY, Y_ColorCode);
                        // The tween id is the tile's name, which is how later code kills per-tile
                        // tweens.
                        nowChess.transform.DOScale(PRESSED_SIZE, 0.1f).SetId(nowChess.name);
                        // Only the target keeps a particle; the held tile keeps its chessY sprite
                        // and pressed scale.
                        particlePool.DespawnAt(moveChess.transform.position);
                        //將周圍變成1倍
                        for(int i = 0; i < TwoInitManager.Instance.ChessArray.GetLength(0); i++)
                        {
                            for(int j = 0; j < TwoInitManager.Instance.ChessArray.GetLength(1); j++)
                            {
                                if(TwoInitManager.Instance.ChessArray[i,j].GetComponentInChildren<SpriteRenderer>().sprite == chessY
                                    && TwoInitManager.Instance.ChessArray[i,j] != moveChess
                                    && TwoInitManager.Instance.ChessArray[i,j] != nowChess)
                                {
                                    if(DOTween.IsTweening(TwoInitManager.Instance.ChessArray[i, j].name))
                                    {
                                        DOTween.Kill(TwoInitManager.Instance.ChessArray[i, j].name);
                                    }
                                    particlePool.DespawnAt(TwoInitManager.Instance.ChessArray[i,j].transform.position);
                                    TwoInitManager.Instance.ChessArray[i,j].transform.localScale = NORMAL_SIZE;
                                    TwoInitManager.Instance.UpdateSprite(TwoInitManager.Instance.ChessArray[i,j]);
                                }
                            }
                        }
                    }
                }
                else //如果不是，還原第一張的大小，所有卡片恢復成原始大小
                {
                    // lastChess loses its particle but stays set and is excluded from the reset,
                    // so releasing here still merges into the last valid neighbour.
                    if(lastChess != null)
                    {
                        particlePool.DespawnAt(lastChess.transform.position);
                    }
                    for(int i = 0; i < TwoInitManager.Instance.ChessArray.GetLength(0); i++)
                    {
                        for(int j = 0; j < TwoInitManager.Instance.ChessArray.GetLength(1); j++)
                        {
                            if(TwoInitManager.Instance.ChessArray[i,j].GetComponentInChildren<SpriteRenderer>().sprite == chessY
                                && TwoInitManager.Instance.ChessArray[i,j] != moveChess
                                && TwoInitManager.Instance.ChessArray[i,j] != lastChess)
                            {
                                if(DOTween.IsTweening(TwoInitManager.Instance.ChessArray[i, j].name))
                                {
                                    DOTween.Kill(TwoInitManager.Instance.ChessArray[i, j].name);
                                }
                                particlePool.DespawnAt(TwoInitManager.Instance.ChessArray[i,j].transform.position);
                                TwoInitManager.Instance.ChessArray[i,j].transform.localScale = NORMAL_SIZE;
                                TwoInitManager.Instance.UpdateSprite(TwoInitManager.Instance.ChessArray[i,j]);
                            }
                        }
                    }
                }
                
            }
        }
    }

    bool CheckNeighbor(GameObject neighbor)
    {
        // True only when the tile is in moveChess's NeighborList and has the same RealNum: a 4
        // beside a 4 passes, a 4 beside an 8 fails. moveChess must be non-null, which both callers
        // ensure.
        if(moveChess.GetComponent<Chess>().NeighborList.IndexOf(neighbor) != -1)
        {
            int RealNum = moveChess.GetComponent<Chess>().RealNum;
            int RealNum_n = neighbor.GetComponent<Chess>().RealNum;
            if(RealNum == RealNum_n)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 放開判斷如果是使用工具，否則正常動作
    /// </summary>
    void OnMouseUpLogic()
    {
        //正常狀態
        if(GameProgress.GetInstance().CurrentTool 
            == GameProgress.ToolSelect.None)
        {
            //將所有卡片還原
            for(int i = 0; i < TwoInitManager.Instance.ChessArray.GetLength(0); i++)
            {
                // Every tile's scale and sprite, and every particle, is reset before the release
                // is judged.
                for(int j = 0; j < TwoInitManager.Instance.ChessArray.GetLength(1); j++)
                {
                    TwoInitManager.Instance.ChessArray[i,j].transform.localScale = NORMAL_SIZE;
                    TwoInitManager.Instance.UpdateSprite(TwoInitManager.Instance.ChessArray[i,j]);
                }
            }

            particlePool.DespawnAll();

            // Set back to false just below if a merge starts.
            GameProgress.GetInstance().IsReady = true;

            //如果有抓到卡片
            if(moveChess != null)
            {
                //有想移動
                if(lastChess != null)
                {
                    //是否可以移動
                    if(CheckNeighbor(lastChess))
                    {
                        // Input stays locked through the slide and refill; the row-0 callback in
                        // RemovalFunction2 restores IsReady and the collider unless the game ends.
                        GameProgress.GetInstance().IsReady = false;

                        GetComponent<BoxCollider2D>().enabled = false;

                        ChessMoveEffect(moveChess, lastChess);
                    }
                    else //無法移動
                    {
                        // Both press tweens are killed so neither can rescale a tile after the
                        // direct resets that follow.
                        if( DOTween.IsTweening(-1))
                        {
                            DOTween.Kill(-1);
                        }
                        if( DOTween.IsTweening(lastChess.name))
                        {
                            DOTween.Kill(lastChess.name);
                        }

                        lastChess.transform.localScale = NORMAL_SIZE;
                        moveChess.transform.localScale = NORMAL_SIZE;
                    }
                }
                else //如果沒有移動到，表示最後卡片只在拖移區域而已
                {
                    // No target was chosen, so only the held tile's press tween needs stopping.
                    if( DOTween.IsTweening(-1))
                    {
                        DOTween.Kill(-1);
                    }
                    moveChess.transform.localScale = NORMAL_SIZE;
                    //將所有卡片還原
                    for(int i = 0; i < TwoInitManager.Instance.ChessArray.GetLength(0); i++)
                    {
                        for(int j = 0; j < TwoInitManager.Instance.ChessArray.GetLength(1); j++)
                        {
                            // Tweens still running on other tiles would scale them down again
                            // after the reset loop above, so they are killed here.
                            if(TwoInitManager.Instance.ChessArray[i, j].transform.localScale != NORMAL_SIZE
                                && TwoInitManager.Instance.ChessArray[i, j].name != moveChess.name)
                            {
                                if(DOTween.IsTweening(TwoInitManager.Instance.ChessArray[i,j].name))
                                {
                                    DOTween.Kill(TwoInitManager.Instance.ChessArray[i,j].name);
                                }
                                TwoInitManager.Instance.ChessArray[i, j].transform.localScale = NORMAL_SIZE;
                                TwoInitManager.Instance.UpdateSprite(TwoInitManager.Instance.ChessArray[i,j]);
                            }
                        }
                    }
                }
            }
        }
        else if(GameProgress.GetInstance().CurrentTool
            == GameProgress.ToolSelect.Sccior)
        {
            // A tap between tiles finds no tile and leaves the scissors selected.
            GameObject scciorObj = ChessBoardUtil.GetPieceAt(scissorPos, TwoInitManager.Instance.ChessArray);
            if (scciorObj == null) return;

            // The tool is consumed only once a tile is found; input then stays locked until the
            // refill completes.
            GameProgress.GetInstance().CurrentTool = GameProgress.ToolSelect.None;
            GameProgress.GetInstance().IsReady = false;

            // GetComponentInChildren also searches this object itself, so its own collider is
            // found too.
            GetComponentInChildren<BoxCollider2D>().enabled = false;

            // The original is hidden while the clone animates, and RemovalFunction2 treats that
            // hidden slot as the gap to fill.
            GameObject clone = CreateClone(scciorObj);

            // The clone shrinks to zero over 0.2 s and is reset to normal scale before going back
            // to the pool, so a later spawn starts full-size.
            Tweener tweener = clone.transform.DOScale(Vector3.zero, 0.2f).OnComplete(()=>{

                clone.transform.localScale = NORMAL_SIZE;

                chessPool.Despawn(clone);

                TwoUIManager.Instance.ApplyScissorUse("Model2PutoffCount");

                string chessName = scciorObj.name;
                char[] splitter = {','}; 
                chessName.Split(splitter);
                string chessXstr = chessName[0].ToString();

                int chessX = int.Parse(chessXstr);

                // Refilling the column restores input once the new top tile lands.
                RemovalFunction2(chessX);
            }).OnPlay(()=> {

                // OnPlay fires when the shrink starts; an unset "Sound" key reads as 0, so no
                // sound plays.
                if(PlayerPrefs.GetInt("Sound") == 1)
                {
                    TwoUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().clip=Resources.Load<AudioClip>("Audio/putoff");
                    TwoUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().Play();
                }
                
            });
        }
    }

    void ChessMoveEffect(GameObject moveChess, GameObject moveTarget)
    {
        // The held tile's press tween must stop or it would overwrite the normal scale set next.
        if( DOTween.IsTweening(-1))
        {
            DOTween.Kill(-1);
        }

        moveChess.transform.localScale = NORMAL_SIZE;

        // Hiding the original leaves the gap that RemovalFunction2 fills after the merge.
        GameObject clone = CreateClone(moveChess);

        clone.transform.localScale = PRESSED_SIZE;

        TwoUIManager.Instance.PlayOperationClip(1);

        // The merge happens only when the clone reaches the target after 0.2 s.
        clone.transform.DOMove(moveTarget.transform.position, 0.2f).OnComplete(()=>{

            CombineLogic(moveTarget, clone);

        });
    }

    /// <summary>
    /// 複製卡片到卡片池
    /// </summary>
    /// <param name="origin"></param>
    /// <returns></returns>
    GameObject CreateClone(GameObject origin)
    {
        GameObject clone = chessPool.Spawn(origin.transform.position);

        CloneData(clone, origin);
        // RemovalFunction2 detects gaps by activeInHierarchy, so hiding the origin marks its slot
        // empty.
        origin.SetActive(false);

        TwoInitManager.Instance.UpdateSprite(clone);

        return clone;
    }

    void OriginBack(GameObject origin, GameObject clone)
    {
        // Callers pass the moving pooled object as origin and the board cell as clone: the cell
        // takes the mover's data, becomes visible again and the mover returns to the pool.
        CloneData(clone, origin);
        clone.SetActive(true);
        TwoInitManager.Instance.UpdateSprite(clone);
        chessPool.Despawn(origin);
    }

    /// <summary>
    /// 複製卡片資料
    /// </summary>
    /// <param name="A"></param>
    /// <param name="B"></param>
    void CloneData(GameObject A, GameObject B)
    {
        // A receives B's values, so the argument order decides which way data flows.
        A.GetComponent<Chess>().RealNum = B.GetComponent<Chess>().RealNum;
        A.GetComponent<Chess>().ShowNum = B.GetComponent<Chess>().ShowNum;
        A.GetComponent<Chess>().SpriteNumber = B.GetComponent<Chess>().SpriteNumber;
        A.GetComponentInChildren<TextMesh>().fontSize = B.GetComponentInChildren<TextMesh>().fontSize;
    }

    /// <summary>
    /// a is the target cell and b the moving clone. The target doubles; for example, two 8s give a
    /// 16. The score adds the doubled value, times 2 while CrazyTimeElapsed is above zero.
    /// </summary>
    void CombineLogic(GameObject a, GameObject b)
    {
        // Only the target's value is read, since CheckNeighbor already required the two to match.
        int combineNum = a.GetComponent<Chess>().RealNum * 2;
        a.GetComponent<Chess>().RealNum = combineNum;

        a.transform.localScale = NORMAL_SIZE;
        TwoInitManager.Instance.UpdateSprite(a);
        b.transform.localScale = NORMAL_SIZE;
        // The scale is reset before returning the clone so a reused pool object starts at normal
        // size.
        chessPool.Despawn(b);

        int magnification = 1;

        if(GameProgress.GetInstance().CrazyTimeElapsed > 0f)
        {
            magnification = 2;
        }

        // Example: two 8s make 16; during crazy time 32 goes to the pop-up, the stored score and
        // the round score.
        combineNum = combineNum*magnification;

        TwoUIManager.Instance.ShowScorePop(a, combineNum, magnification);

        TwoUIManager.Instance.AddScore("Model2Score", "Model2BestScore", Configuration.LEADERBOARD_ID[1], combineNum);

        GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.MatchTwo, TwoUIManager.Instance, combineNum);

        bool isGoal = GameProgress.GetInstance().IsRoundPassed(GameProgress.Mode.MatchTwo);

        // The score effect is skipped once the round goal is reached.
        if(!isGoal)
        {
            TwoUIManager.Instance.PlayTwoScoreEffect(combineNum);
        }

        //連消
        string chessName = moveChess.name;
        char[] splitter = {','}; 
        chessName.Split(splitter);
        string chessXstr = chessName[0].ToString();

        int chessX = int.Parse(chessXstr);

        // moveChess was hidden by CreateClone in ChessMoveEffect, so its column holds the gap.
        RemovalFunction2(chessX);
    }

    void RemovalFunction2(int x)
    {
        // The loop walks column x from the last row up to row 0. A hidden cell below row 0 pulls
        // in a clone of the cell above, and that clone hides the cell above, which the loop then
        // meets as the next gap. Example: a gap at row 3 makes rows 2, 1 and 0 slide down one each
        // and a new tile drop into row 0; active cells below the first gap are skipped.
        for(int y = TwoInitManager.Instance.ChessArray.GetLength(1)-1; y > -1; y --)
        {
            //檢查空位
            if(TwoInitManager.Instance.ChessArray[x,y].activeInHierarchy == false)
            {
                if(y > 0)
                {
                    GameObject clone = CreateClone(TwoInitManager.Instance.ChessArray[x, y-1]);

                    ChessFallEffect(clone, TwoInitManager.Instance.ChessArray[x,y]);
                }
                else if(y == 0)
                {
                    // The new tile starts 2 units above row 0 and falls into place.
                    GameObject clone = CreateNewChess(x);

                    clone.transform.DOMoveY(TwoInitManager.Instance.ChessArray[x, 0].transform.position.y, 0.2f).OnComplete(()=>{
                        // Only this row-0 callback ends the turn: it saves the board and releases
                        // input, or ends the game.
                        OriginBack(clone, TwoInitManager.Instance.ChessArray[x, 0]);

                        // CheckRemoval is true when no tile has an equal neighbour, meaning no
                        // merge remains and the game result is saved.
                        if(!CheckRemoval())
                        {
                            ChessSaveStorage.SaveBoard(TwoInitManager.Instance.ChessArray, "panel2.json");

                            TwoUIManager.Instance.RecordMaxChessNumber(TwoInitManager.Instance.ChessArray, "Model2MaxNum");

                            GameProgress.GetInstance().IsReady = true;

                            GetComponent<BoxCollider2D>().enabled = true;

                            moveChess = null;
                            lastChess = null;
                            nowChess = null;
                        }
                        else
                        {
                            TwoUIManager.Instance.SaveGameResult("SaveModel2Panel", "Model2MaxNum", "Model2Score", "Model2BestScore", TwoInitManager.Instance.ChessArray, Configuration.LEADERBOARD_ID[1]);

                            TwoUIManager.Instance.EndGame(TwoInitManager.Instance.ChessArray);
                        }

                        // A crazy-time start is attempted whether or not the game ended.
                        GameProgress.GetInstance().TryStartCrazyTime(GameProgress.Mode.MatchTwo, TwoUIManager.Instance, 0.1f);

                    });
                }
            }
        }
    }

    void ChessFallEffect(GameObject clone, GameObject target)
    {
        // On arrival the falling clone's data moves into the board cell, which is shown again.
        clone.transform.DOMove(target.transform.position, 0.2f).OnComplete(()=>{

            OriginBack(clone, target);

        });
    }

    GameObject CreateNewChess(int moveX)
    {
        GameObject clone = chessPool.Spawn(new Vector3(TwoInitManager.Instance.ChessArray[moveX, 0].transform.position.x, TwoInitManager.Instance.ChessArray[moveX, 0].transform.position.y+2f, TwoInitManager.Instance.ChessArray[moveX, 0].transform.position.z));
        // The value comes from the displayed next-number text, which must parse as an int, and the
        // display is advanced afterwards.
        clone.GetComponent<Chess>().RealNum = int.Parse(TwoUIManager.Instance.NextNumberTxt.text);
        TwoInitManager.Instance.UpdateSprite(clone);

        TwoUIManager.Instance.UpdateNextNumberFromControl();

        return clone;
    }

    /// <summary>
    /// 取新卡片數字(亂數出現)
    /// </summary>
    /// <returns></returns>
    public int PickNewNumber()
    {
        int num = -1;
        int maxNum = 0;

        for(int i = 0; i < TwoInitManager.Instance.ChessArray.GetLength(0); i ++)
        {
            for(int j = 0; j < TwoInitManager.Instance.ChessArray.GetLength(1); j ++)
            {
                if(TwoInitManager.Instance.ChessArray[i,j].GetComponent<Chess>().RealNum > maxNum)
                {
                    maxNum = TwoInitManager.Instance.ChessArray[i,j].GetComponent<Chess>().RealNum;
                }
            }
        }

        // Until some tile reaches 256 the fixed distribution in CalculateLessF is used.
        if(maxNum < 256)
        {
            num = CalculateLessF();
        }
        else
        {
            // Example: a maximum of 768 gives 48, log2 of about 5.58, maxDegree 5, so the result
            // is one of 1, 2, 4, 8, 16 or 32 with equal chance; the +1 is needed because the
            // integer Random.Range excludes its upper bound.
            int tempNum = maxNum/16;

            double result = Mathf.Log(tempNum, 2);

            int maxDegree = (int)result;

            int degree = Random.Range(0, maxDegree+1);

            double value = Mathf.Pow(2, degree);

            num = (int)value;
        }

        return num;
    }

    static int CalculateLessF()
    {
        // The integer Random.Range gives 0 to 99, split into five bands of 20, so each of 1, 2, 4,
        // 8 and 16 has a 20% chance.
        int rate = Random.Range(0, 100);

        if(rate >= 0 & rate <= 19)
        {
            return 1;
        }
        else if(rate >= 20 & rate <= 39)
        {
            return 2;
        }
        else if(rate >= 40 & rate <= 59)
        {
            return 4;
        }
        else if(rate >= 60 & rate <= 79)
        {
            return 8;
        }
        else
        {
            return 16;
        }
    }

    /// <summary>
    /// Returns false as soon as any tile has an equal neighbour; true means no merge is possible
    /// anywhere on the board.
    /// </summary>
    static bool CheckRemoval()
    {
        for(int i = 0; i < TwoInitManager.Instance.ChessArray.GetLength(0); i ++)
        {
            for(int j = 0; j < TwoInitManager.Instance.ChessArray.GetLength(1); j ++)
            {
                if(CheckNeighborsOfChess(TwoInitManager.Instance.ChessArray[i,j]))
                {
                    return false;
                }
            }
        }

        return true;
    }

    static bool CheckNeighborsOfChess(GameObject chessCheck)
    {
        // Only the tile's own NeighborList is checked, so board adjacency depends entirely on how
        // those lists were filled.
        for(int i = 0; i < chessCheck.GetComponent<Chess>().NeighborList.Count; i ++)
        {
            if(chessCheck.GetComponent<Chess>().RealNum == chessCheck.GetComponent<Chess>().NeighborList[i].GetComponent<Chess>().RealNum)
            {
                return true;
            }
        }

        return false;
    }
}
