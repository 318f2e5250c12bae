/*
 * Runs a tap-driven merge board. A tap raises one piece's number by one, and a flood fill then
 * collects the connected pieces with the same number. Fewer than three costs a health point kept
 * in PlayerPrefs. Three or more are layered by distance from the tapped piece and animated inward
 * as pooled clones, and the tapped piece is incremented and scored. Hidden cells mark gaps: active
 * pieces shift into higher column indices and random pieces drop into what is left. Once the board
 * is full, ScanAuto repeats the search as a chain, counting Combo, until no group remains and
 * input is re-enabled.
 */
using DG.Tweening;
using UnityEngine;
using OneUI;
using CalbeTor;
using System.Collections.Generic;

public class OneCtrlManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; other scripts reach this manager through it.
    /// </summary>
    public static OneCtrlManager Instance;
    public GameObject ParticlePrefab;//粒子特效
    public GameObject ChessPrefab;//棋子
    /// <summary>
    /// Counts the groups ScanAuto finds during one chain of refills. It is passed to the combo and
    /// score sounds and is reset to 0 only when a scan finds no group.
    /// </summary>
    public int Combo;//连击

    #region 对象池
    /// <summary>
    /// Set at press time and read again at release, so the release acts on the piece under the
    /// press point, not the release point.
    /// </summary>
    Vector3 touchWorldVec;

    public GameObjectPool ParticlePool;
    const string PATICLE_POOL = "particlePool";

    public GameObjectPool CloneChessPool;
    const string CHESS_POOL = "chessPool";
    #endregion

    /// <summary>
    /// Lets only the first clone that reaches the step-0 piece apply the increment and score for a
    /// merge. It is cleared at the start of each ScanAuto.
    /// </summary>
    bool mergeApplied = false;
    bool hadScan = false;
    /// <summary>
    /// True once the highlight particle has been shown for the current merge, so it appears at most
    /// once. ResetChessStep clears it.
    /// </summary>
    bool isBiggest;

    private void Awake()
    {
        Instance = this;
        //锁帧60
        Application.targetFrameRate = 60;
        // The prefab fields must be assigned before Awake runs, because both pools are built from
        // them here.
        ParticlePool = new GameObjectPool(ParticlePrefab, 3, PATICLE_POOL);
        CloneChessPool = new GameObjectPool(ChessPrefab, 5, CHESS_POOL);
    }

    private void OnMouseDown()
    {
        // IsReady is cleared on any press, even when the touch check below fails.
        GameProgress.GetInstance().IsReady = false;
        // Acts only when exactly one finger is down and its touch has just begun;
        // Input.mousePosition is used as the screen point.
        if (Input.touchCount == 1)
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                FindMouseDownChess(Input.mousePosition);
            }
    }

    private void OnMouseUp()
    {
        if (Input.touchCount == 1)
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // Mirrors OnMouseDown: a single touch in the Ended phase releases the piece found
                // at the stored press point.
                TryPutOffChess();
            }
    }

    private void FindMouseDownChess(Vector3 touchVec)
    {
        // Stored before the tool check, so a press made while a tool is active still gives
        // TryPutOffChess the position to use at release.
        touchWorldVec = Camera.main.ScreenToWorldPoint(touchVec);

        if (GameProgress.GetInstance().CurrentTool != GameProgress.ToolSelect.None)
            return;

        GameObject chessObject = ChessBoardUtil.GetPieceAt(touchWorldVec, OneInitManager.Instance.ChessArray);
        if (chessObject == null)
            return; 
        GameProgress.GetInstance().IsReady = false;
        // Shrinks the piece to 95% as press feedback; the no-tool path of TryPutOffChess sets it
        // back to Vector3.one.
        chessObject.transform.localScale *= 0.95f;
    }

    private void TryPutOffChess()
    {
        GameObject chessObject = ChessBoardUtil.GetPieceAt(touchWorldVec, OneInitManager.Instance.ChessArray);
        if (chessObject == null)
        {
            GameProgress.GetInstance().IsReady = true;
            return;
        }
        // Input stays blocked from here until ScanTryCanPlus fails with health left, or ScanAuto
        // finishes a scan that finds no group.
        OneUIManager.Instance.CtrlManager.GetComponent<BoxCollider2D>().enabled = false;
        if (GameProgress.GetInstance().CurrentTool == GameProgress.ToolSelect.None)
        {
            chessObject.transform.localScale = Vector3.one;
            // For example, a piece holding 3 becomes 4; its sprite is refreshed before the group
            // search so the search compares against the new number.
            chessObject.GetComponent<Chess>().RealNum++;
            OneInitManager.Instance.UpdateCellSprite(chessObject);
            ScanTryCanPlus(chessObject);
        }
        else
        {
            // Tool path: the tool is cleared first so it applies once. The source cell is hidden
            // behind a clone, and the clone shrinks for 0.2s. It is then pooled, the use is
            // recorded, and TryMoveFloor fills the gap.
            GameProgress.GetInstance().CurrentTool = GameProgress.ToolSelect.None;
            GameObject clone = SetCloneChess(chessObject);
            Tweener scaleTween = clone.transform.DOScale(Vector3.zero, 0.2f);
            scaleTween.onComplete = () =>
            {
                clone.transform.localScale = Vector3.one;
                CloneChessPool.Despawn(clone);
                //道具使用一次
                OneUIManager.Instance.ApplyScissorUse("Model1PutoffCount");
                TryMoveFloor();
            };
            scaleTween.onPlay = () =>
            {
                // The sound plays only when the "Sound" preference equals 1.
                if (PlayerPrefs.GetInt("Sound") != 1)
                    return;
                OneUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/putoff");
                OneUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().Play();
            };
        }

    }

    private void ScanTryCanPlus(GameObject putChess)
    {
        // The tapped piece goes in first so AllFind cannot re-add it and UpdateNumberUI treats it
        // as step 0.
        List<GameObject> haveLinkChess = new List<GameObject>();
        haveLinkChess.Clear();
        haveLinkChess.Add(putChess);
        AllFind(putChess, haveLinkChess);
        // For example, a piece raised to 4 that touches only one other 4 gives a count of 2, which
        // is a miss.
        if (haveLinkChess.Count < 3)
        {
            //失败了，去掉一条命
            PlayerPrefs.SetInt("Model1Health", PlayerPrefs.GetInt("Model1Health") - 1);
            // The health display is redrawn from the stored value right after the decrement.
            TextFontScaler.SetImageColorsByState(OneUIManager.Instance.HealthArr, PlayerPrefs.GetInt("Model1Health"));
            OneUIManager.Instance.ClickMusic(false);
            //死亡判定
            if (PlayerPrefs.GetInt("Model1Health") == 0)
            {
                //游戏结束
                PlayerPrefs.SetInt("WatchCount", 1);
                // At zero health the end flags are set, and this branch leaves the collider
                // disabled and IsReady false.
                PlayerPrefs.SetInt("End", 1);
            }
            else
            {
                //粒子特效+保存棋盘
                GameObject pooParObj = ParticlePool.Spawn(putChess.transform.position);
                // Child 1 of the particle object is the miss effect; the merge highlight uses
                // child 0.
                GameObject partic = pooParObj.transform.GetChild(1).gameObject;
                partic.SetActive(true);
                OneUIManager.Instance.ParticleAutoDistroy(partic);
                ChessSaveStorage.SaveBoard(OneInitManager.Instance.ChessArray, "panel1.json");
                OneUIManager.Instance.RecordMaxChessNumber(OneInitManager.Instance.ChessArray, "Model1MaxNum");
                // On a miss with health left, the board is saved, the highest number is recorded
                // and input comes back immediately.
                OneUIManager.Instance.CtrlManager.GetComponent<BoxCollider2D>().enabled = true;
                GameProgress.GetInstance().IsReady = true;
            }
        }
        else
        {
            OneUIManager.Instance.ClickMusic(true);
            // On a hit, the tapped piece is step 0. The round continues through the move
            // animations, refill and ScanAuto, and it returns input only when a scan finds
            // nothing.
            UpdateNumberUI(haveLinkChess, 0);
        }
    }

    public void ScanAuto()
    {
        // Every Step goes back to -1 so that leftover layer numbers cannot pass the Step == 0 test
        // in MoveComplete or the layer matching in LogicUpdate.
        ResetChessStep();//step恢复默认值
        CheckChessStepReset();//检查step是否已重置
        hadScan = false;
        mergeApplied = false;
        bool getSame = false;
        List<GameObject> haveLinkChess = new List<GameObject>();
        haveLinkChess.Clear();
        // Cells are scanned in array order. The first cell that starts a group of three or more
        // becomes that group's step-0 target, and scanning stops there.
        for (int i = 0; i < OneInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            if (getSame == true)//如果之前扫描中找到了，后面就不必再扫了
                break;
            for (int j = 0; j < OneInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                // Each candidate starts its own list, so a cell that fails the count is cleared
                // before the next one is tried.
                haveLinkChess.Add(OneInitManager.Instance.ChessArray[i, j]);
                AllFind(OneInitManager.Instance.ChessArray[i, j], haveLinkChess);
                if (haveLinkChess.Count < 3)
                {
                    haveLinkChess.Clear();
                    continue;
                }
                //回收对象池中仍在使用的粒子
                if (ParticlePool.HasActive())
                    ParticlePool.DespawnAll();
                //自动消除检测到消除后 combo++
                Combo++;
                //combo音效播放
                OneUIManager.Instance.ComboPlusMusic(Combo);
                // Health grows only from values 0 to 4, so a merge can raise it to at most 5. For
                // example, 4 becomes 5, and at 5 it stays unchanged.
                if (PlayerPrefs.GetInt("Model1Health") >= 0 && PlayerPrefs.GetInt("Model1Health") <= 4)
                {
                    //消除就加命
                    PlayerPrefs.SetInt("Model1Health", PlayerPrefs.GetInt("Model1Health") + 1);
                    TextFontScaler.SetImageColorsByState(OneUIManager.Instance.HealthArr, PlayerPrefs.GetInt("Model1Health"));
                }
                // A found group returns without re-enabling input. Its merge leads to
                // TryMoveFloor, AddNewChess and NewChessComp, which calls ScanAuto again once the
                // board is full.
                getSame = true;
                UpdateNumberUI(haveLinkChess, 0);
                break;
            }
        }
        if (getSame)//之前扫描中找到了。那么扫描停止
        {
            return;
        }
        else
        {
            // No group is left: the chain ends here, so the board is saved and the best number
            // recorded before input is restored.
            ChessSaveStorage.SaveBoard(OneInitManager.Instance.ChessArray, "panel1.json");
            OneUIManager.Instance.RecordMaxChessNumber(OneInitManager.Instance.ChessArray, "Model1MaxNum");
            bool crazyTimeStarted =
            GameProgress.GetInstance().TryStartCrazyTime(GameProgress.Mode.PlusOne, OneUIManager.Instance, 0.1f);
            if (!crazyTimeStarted)
                OneUIManager.Instance.ShowScoreMusic(Combo);
        }
        GameProgress.GetInstance().IsReady = true;
        OneUIManager.Instance.CtrlManager.GetComponent<BoxCollider2D>().enabled = true;

        // Cleared after the sound calls, which have already received the final chain length.
        Combo = 0;
    }

    //空格扩散法
    private void AllFind(GameObject chess, List<GameObject> haveLinkChess)
    {
        // A depth-first search over NeighborList that compares the parsed numbers in the TextMesh
        // labels. IndexOf skips pieces already in the list, which ends the recursion, and the
        // recursion can go as deep as the group is large.
        List<GameObject> neighborChessList = chess.GetComponent<Chess>().NeighborList;
        for (int i = 0; i < neighborChessList.Count; i++)
        {
            if (int.Parse(neighborChessList[i].GetComponentInChildren<TextMesh>().text) != int.Parse(chess.GetComponentInChildren<TextMesh>().text))
                continue;
            if (haveLinkChess.IndexOf(neighborChessList[i]) != -1)
                continue;
            haveLinkChess.Add(neighborChessList[i]);
            AllFind(neighborChessList[i], haveLinkChess);
        }
    }

    private void UpdateNumberUI(List<GameObject> linkChessList, int index)
    {
        // The first list element becomes the merge target at step 0.
        linkChessList[0].GetComponent<Chess>().Step = 0;
        // The copy is trimmed by PaintingMarker, while linkChessList stays whole for the move loop
        // below.
        List<GameObject> getList = new List<GameObject>(linkChessList);
        Dictionary<int, List<GameObject>> scanDictionary = new Dictionary<int, List<GameObject>>();
        scanDictionary.Clear();
        //第0步的棋子存储
        scanDictionary.Add(index, new List<GameObject>() { getList[0] });
        getList.RemoveAt(0);
        //给每个棋子打上step标记
        PaintingMarker(getList, scanDictionary, index);
        //暴击效果和更新
        for (int i = 1; i < linkChessList.Count; i++)
        {
            Chess logicChess = linkChessList[i].GetComponent<Chess>();
            // The number of dictionary keys is the number of layers, which sets each move delay.
            // For example, a straight chain A-B-C from target A gives steps 0, 1 and 2 and three
            // keys.
            LogicUpdate(logicChess, linkChessList, scanDictionary.Keys.Count, linkChessList.Count);
        }
    }

    //棋子添加step标记(贴标)
    private void PaintingMarker(List<GameObject> linkChess, Dictionary<int, List<GameObject>> scanDictionary, int index)
    {
        // Layers the remaining pieces outward. Each pass takes the pieces adjacent to some piece
        // of layer index, labels them index + 1, removes them from linkChess and recurses. The
        // recursion stops when nothing remains or when no piece joined the previous layer.
        if (linkChess == null || linkChess.Count == 0)
            return;
        int tempIndex = index + 1;//当前的棋子step需要变化为下一层
        List<GameObject> tempGetList = new List<GameObject>();
        tempGetList.Clear();
        List<int> haveKeyList = new List<int>();//做key存取缓存
        // Only checks that the previous layer exists in the dictionary.
        if (scanDictionary != null && scanDictionary.Count > 0)
        {
            foreach (KeyValuePair<int, List<GameObject>> item in scanDictionary)
            {
                if (item.Key == index)//对应上一层存储的keylist
                    haveKeyList.Add(item.Key);//把之前生成的key进行缓存
            }
        }
        if (haveKeyList.Count == 0)
            return;
        List<GameObject> previousHave = GetPreviousLevelDictionary(index, scanDictionary);//遍历字典找到特定下标存储的列表值
        if (previousHave == null)
            return;
        for (int i = 0; i < previousHave.Count; i++)
        {
            for (int j = 0; j < linkChess.Count; j++)
            {
                if (previousHave[i].GetComponent<Chess>().NeighborList.IndexOf(linkChess[j]) == -1)
                    continue;
                else
                {
                    //原本还没有这个层级，就去创建
                    if (!scanDictionary.ContainsKey(tempIndex))
                    {
                        linkChess[j].GetComponent<Chess>().Step = tempIndex;
                        tempGetList.Add(linkChess[j]);
                        // tempGetList itself is stored as the new layer, so later additions
                        // through scanDictionary[tempIndex] also land in tempGetList, which drives
                        // the removal loop below.
                        scanDictionary.Add(tempIndex, tempGetList);
                    }
                    else//存在这层，去添加
                    {
                        linkChess[j].GetComponent<Chess>().Step = tempIndex;
                        scanDictionary[tempIndex].Add(linkChess[j]);
                    }
                }
            }
        }
        for (int i = 0; i < tempGetList.Count; i++)
        {
            for (int j = 0; j < linkChess.Count; j++)
            {
                if (tempGetList[i] == linkChess[j])
                {
                    linkChess.RemoveAt(j);
                }
            }
        }
        PaintingMarker(linkChess, scanDictionary, tempIndex);
    }


    //遍历特定下标存储的列表值
    private List<GameObject> GetPreviousLevelDictionary(int step, Dictionary<int, List<GameObject>> scanDictionary)
    {
        List<GameObject> previousHave = new List<GameObject>();
        previousHave.Clear();
        // Returns the list stored for that step, or null when the step has no layer.
        return scanDictionary.TryGetValue(step, out previousHave) ? previousHave : null;
    }

    //算法核心，返回的是棋子存储引用，所以伤害值判断要依赖于上一层的transform对象，逻辑调用在changeChessObject里
    private void LogicUpdate(Chess logicChess, List<GameObject> linkChessList, int scanStepCount, int scanListCount)
    {
        //当前层的任意棋子在上一层（step - 1）里能找到与自己相邻的对象
        for (int i = 0; i < linkChessList.Count; i++)
        {
            // Matches by GameObject name, so the piece skips itself.
            if (linkChessList[i].name.Equals(logicChess.transform.name))
                continue;
            //相邻并且（step-1）== 层级链表中的step id
            if (logicChess.NeighborList.IndexOf(linkChessList[i]) == -1 || logicChess.Step - 1 != linkChessList[i].GetComponent<Chess>().Step)
                continue;
            //找到符合条件的对象
            ChangeChessObject(logicChess.gameObject, linkChessList[i], scanStepCount, scanListCount);
            // This move is started by the first qualifying neighbor in list order.
            break;
        }
    }

    private void ChangeChessObject(GameObject firstObj, GameObject firstTargetObj, int scanStepCount, int scanListCount)
    {
        //上层对象会被移动到下层对象处
        //移动过程上层需要生成一个clone，因为下层会隐藏，这样下层的数值才能改变
        GameObject cloneChess = SetCloneChess(firstObj);
        //移动过程是 cloneChess移动，原棋子隐藏
        cloneChess.transform.DOMove(firstTargetObj.transform.position, 0.1f).SetDelay((scanStepCount - firstObj.GetComponent<Chess>().Step) * 0.1f).onComplete = () =>
        {
            MoveComplete(cloneChess, firstTargetObj, scanListCount);
        };
    }

    private GameObject SetCloneChess(GameObject sourceChess)
    {
        // The clone takes over the source's position and values.
        GameObject cloneObject = CloneChessPool.Spawn(sourceChess.transform.position);//获取一个棋子对象
        transferObject(cloneObject, sourceChess);//把需要拷贝的棋子的值传递过去
        // The source is hidden here, and from then on TryMoveFloor, AddNewChess and IsFullMatrix
        // count it as a gap.
        sourceChess.SetActive(false);//隐藏需要移动的棋子
        OneInitManager.Instance.UpdateCellSprite(cloneObject);//显示这个展示缩放后的棋子对象
        cloneObject.transform.localScale = Vector3.one;//正常大小
        return cloneObject;
    }

    private void CloneChessToTargetChess(GameObject cloneChess, GameObject targetChess)
    {
        // Writes the clone's values back into the board cell before showing it, then returns the
        // clone to the pool.
        transferObject(targetChess, cloneChess);//把需要拷贝的数据赋值
        OneInitManager.Instance.UpdateCellSprite(targetChess);//显示这个对象为可游戏状态
        targetChess.SetActive(true);//这个目标对象数值改变后再显示，要判断激活状态是否为关闭即上一层
        //常规步骤
        cloneChess.transform.localScale = Vector3.one;
        CloneChessPool.Despawn(cloneChess);//缩放回来才放回对象池
    }

    private void transferObject(GameObject targetObject, GameObject myObject)
    {
        // The first argument receives the values. These three fields are all that moves between
        // board cells and clones.
        targetObject.GetComponent<Chess>().RealNum = myObject.GetComponent<Chess>().RealNum;
        targetObject.GetComponent<Chess>().ShowNum = myObject.GetComponent<Chess>().ShowNum;
        targetObject.GetComponent<Chess>().SpriteNumber = myObject.GetComponent<Chess>().SpriteNumber;
    }

    //直接是层序遍历所有节点棋子，对其中为1的节点进行暴击（缩放）效果
    private void MoveComplete(GameObject cloneObject, GameObject targetObject, int scanListCount)
    {
        cloneObject.transform.localScale = Vector3.one; //正常大小
        CloneChessPool.Despawn(cloneObject);//缩放回来才放回对象池
        //刷新logic的棋子数值
        if (targetObject.GetComponent<Chess>().Step != 0 || mergeApplied == true)//逻辑棋子不属于第一层,或者已经收到过信号，那么不创建新的棋子
            return;
        mergeApplied = true;
        int multiple = 1;
        // When CrazyTimeElapsed is above zero, the score is doubled.
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0)
            multiple = 2;//含锤子效果则double
        // Computed before the increment. For example, a target at 4 in a group of 3 with no
        // doubling scores 4 × 3 × 1 = 12 and then becomes 5.
        int scoreInt = targetObject.GetComponent<Chess>().RealNum * scanListCount * multiple;
        targetObject.GetComponent<Chess>().RealNum++;
        OneInitManager.Instance.UpdateCellSprite(targetObject);//更新逻辑棋子的显示数字
        OneUIManager.Instance.AddScore("Model1Score", "Model1BestScore", Configuration.LEADERBOARD_ID[0], scoreInt);
        OneUIManager.Instance.ShowScorePop(targetObject, scoreInt, multiple);
        GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.PlusOne, OneUIManager.Instance, scoreInt);
        //暴击判定
        if (IsBiggestScore(targetObject))//产生最大值才有粒子特效
        {
            GameObject pooParObj = ParticlePool.Spawn(targetObject.transform.position);
            GameObject particle = pooParObj.transform.GetChild(0).gameObject;
            particle.SetActive(true);
            OneUIManager.Instance.ParticleAutoDistroy(particle);
            isBiggest = true;
        }
        //上浮
        TryMoveFloor();
    }

    //逻辑棋子的坐标寻找
    bool IsBiggestScore(GameObject targetObject)
    {
        // Finds the target's board coordinates, then returns true only when every cell with a
        // higher second index in that column is active. For example, a target already at the last
        // index skips the loop and returns true.
        int targetX = -1, targetY = -1;
        bool found = false;
        for (int i = 0; i < OneInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            if (found)
                break;
            for (int j = 0; j < OneInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (OneInitManager.Instance.ChessArray[i, j] == targetObject)
                {
                    targetX = i;
                    targetY = j;
                    found = true;
                    break;
                }
            }
        }
        for (int i = OneInitManager.Instance.ChessArray.GetLength(1) - 1; i > targetY; i--)
        {
            if (OneInitManager.Instance.ChessArray[targetX, i].activeInHierarchy == false)
            {
                return false;
            }
        }
        return true;
    }

    //棋子自动上浮
    private void TryMoveFloor()
    {
        // For each column, scans from the highest index down. Each hidden cell pulls the nearest
        // active cell with a lower index, and that cell is hidden in turn. For example, indices
        // 0–3 holding a, b, gap, c become gap, a, b, c.
        for (int i = 0; i < OneInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = OneInitManager.Instance.ChessArray.GetLength(1) - 1; j > -1; j--)
            {
                if (OneInitManager.Instance.ChessArray[i, j].activeInHierarchy == false)//如果当前对象是禁用的
                {
                    for (int k = j - 1; k > -1; k--)//在上层找有相同列的激活对象
                    {
                        if (OneInitManager.Instance.ChessArray[i, k].activeInHierarchy)//上层对象激活状态
                        {
                            //当前刚刚产生的暴击值棋子进行特殊移动
                            bool show = false;
                            // Once no highlight has been shown yet, the step-0 piece that is
                            // moving gets its highlight when it lands.
                            if (!isBiggest && OneInitManager.Instance.ChessArray[i, k].GetComponent<Chess>().Step == 0)
                            {
                                show = true;
                            }
                            MoveNewChess(OneInitManager.Instance.ChessArray[i, j], OneInitManager.Instance.ChessArray[i, k], show);
                            break;
                        }
                    }
                }
            }
        }
        // Called by name after 0.3s, which is longer than the 0.2s moves, so every shifted cell is
        // active again before the remaining gaps are refilled.
        Invoke("AddNewChess", 0.3f);
    }

    private void MoveNewChess(GameObject targetObject, GameObject tempObject, bool show)
    {
        // The source cell is hidden at once, so later iterations of TryMoveFloor see it as a gap.
        GameObject newChess = SetCloneChess(tempObject);
        //移动会存在层级上下关系
        newChess.transform.DOMove(targetObject.transform.position, 0.2f).onComplete = () =>
        {
            MoveNewChessComp(newChess, targetObject, show);
        };
    }

    private void MoveNewChessComp(GameObject _newChess, GameObject _targetObject, bool show)
    {
        CloneChessToTargetChess(_newChess, _targetObject);
        // Lands the moved piece and shows the deferred highlight once.
        if (!isBiggest && show)
        {
            isBiggest = true;
            GameObject pooParObj = ParticlePool.Spawn(_targetObject.transform.position);
            GameObject particle = pooParObj.transform.GetChild(0).gameObject;
            particle.SetActive(true);
            OneUIManager.Instance.ParticleAutoDistroy(particle);
        }
        if (!hadScan)
        {
            hadScan = true;
        }
    }

    private void AddNewChess()
    {
        for (int i = 0; i < OneInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < OneInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                //出现在任意上方的激活为False的对象
                if (OneInitManager.Instance.ChessArray[i, j].activeInHierarchy)
                    continue;
                GameObject newChessObject = CloneNewChess(i);
                NewChessAnimation(newChessObject, OneInitManager.Instance.ChessArray[i, j]);
            }
        }
    }

    private GameObject CloneNewChess(int column)
    {
        // New pieces start 2 units above the column's index-0 cell and fall to their target.
        GameObject newChessObject = CloneChessPool.Spawn(new Vector3(OneInitManager.Instance.ChessArray[column, 0].transform.position.x, OneInitManager.Instance.ChessArray[column, 0].transform.position.y + 2, OneInitManager.Instance.ChessArray[column, 0].transform.position.z));
        // Random.Range with int arguments excludes the upper bound, so new numbers are 1 to 5.
        newChessObject.GetComponentInChildren<TextMesh>().text = Random.Range(1, 6).ToString();
        newChessObject.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(OneInitManager.Instance.SpriteArray, int.Parse(newChessObject.GetComponentInChildren<TextMesh>().text));
        return newChessObject;
    }

    private void NewChessAnimation(GameObject newChessObject, GameObject targetObject)
    {
        newChessObject.transform.DOMoveY(targetObject.transform.position.y, 0.2f).onComplete = () =>
        {
            NewChessComp(newChessObject, targetObject);
        };
    }

    private void NewChessComp(GameObject newChess, GameObject targetChess)
    {
        CloneChessToTargetChess(newChess, targetChess);
        // The pooled clone can carry stale Chess values that were copied in above, so RealNum is
        // rebuilt from the label text.
        targetChess.GetComponent<Chess>().RealNum = int.Parse(newChess.GetComponentInChildren<TextMesh>().text);
        OneInitManager.Instance.UpdateCellSprite(targetChess);
        // ScanAuto is scheduled only from the landing that finds no hidden cell left.
        if (IsFullMatrix())
            Invoke("ScanAuto", 0.15f);
    }

    private static bool IsFullMatrix()
    {
        for (int i = 0; i < OneInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < OneInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (OneInitManager.Instance.ChessArray[i, j].activeInHierarchy == false)
                {
                    return false;
                }
            }
        }
        return true;
    }

    private void ResetChessStep()
    {
        if (isBiggest)
            isBiggest = false;
        for (int i = 0; i < OneInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < OneInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                // A step of -1 means the piece belongs to no layer.
                OneInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().Step = -1;
            }
        }
    }

    private static void CheckChessStepReset()
    {
        for (int i = 0; i < OneInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < OneInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (OneInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().Step != -1)
                {
                    // Only logs; the scan continues either way.
                    Debug.LogFormat("--chessarray[{0},{1}].step is not reset", i, j);
                }
            }
        }
    }
}
