/*
 * Runs one board mode's swipe play: a single-touch swipe picks a direction, and each line of
 * ChessArray is copied into a five-cell array and packed toward index 0 of that copy, merging
 * pairs that are equal and not 1 or 2, or that are a 1 and a 2. Every move or merge empties its
 * source cell at once and flies a pooled copy to the target, whose value is written only when the
 * tween ends; targets are collected in moveRecordList. When the tween on the last recorded target
 * finishes, isStopMove is set and the next Update places the next number on a random empty cell.
 * CheckOver then either saves the board and reopens input or ends the game. While the scissor tool
 * is selected, lifting the finger removes the touched tile instead. Input stays blocked throughout
 * by turning the BoxCollider2D off and setting GameProgress.IsReady to false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ThreeCtrlManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one exposed.
    /// </summary>
    public static ThreeCtrlManager Instance;

    // 预设
    public GameObject Chess;

    #region 滑动功能
    /// <summary>
    /// Screen position where the current swipe began, in pixels, compared with fingerEnd to pick a
    /// direction.
    /// </summary>
    Vector3 fingerStart;
    Vector3 fingerEnd;
    /// <summary>
    /// Allows one move per touch: set on finger down, cleared once a swipe has called Move.
    /// </summary>
    bool canMove;
    /// <summary>
    /// Pooled copies of the Chess prefab that fly between cells during moves, merges and scissor
    /// removal; each spawned copy is despawned when its tween ends.
    /// </summary>
    private GameObjectPool chessPool;
    private const string poolName = "chessPool";
    /// <summary>
    /// World-space point of the touch while a tool is selected, used by ReceiveFingerUp to find the
    /// touched cell.
    /// </summary>
    private Vector3 originFingerStart;

    #endregion

    // 累加记录
    List<GameObject> moveRecordList = new List<GameObject>();
    // dotween结束后执行检测
    private bool isStopMove;

    /// <summary>
    /// Points from every scoring merge in the current move; cleared at the start of each Move and
    /// read by CompareScoreThan for the popup.
    /// </summary>
    List<int> moreThreeScoreList;

    /// <summary>
    /// Whether the last scoring merge started crazy time (the result of TryStartCrazyTime).
    /// </summary>
    private bool crazyTimeStarted = false;

    /// <summary>
    /// Creates the pool and the score list so both exist before the first swipe or tween callback.
    /// </summary>
    private void Awake() {
        Instance = this;
        chessPool = new GameObjectPool(Chess, 5, poolName);
        moreThreeScoreList = new List<int>();
    }

    /// <summary>
    /// Calls PutNextObj from the frame loop once a tween callback has set isStopMove; the flag is
    /// cleared first so the spawn happens once per signal.
    /// </summary>
    void Update() {
        if (isStopMove) {
            isStopMove = false;
            PutNextObj();
        }
    }

    #region 手指功能
    /// <summary>
    /// Each touch handler reacts only when exactly one touch is down and it is in the matching
    /// phase, so with zero or several touches nothing happens.
    /// </summary>
    private void OnMouseDown() {
        if (Input.touchCount == 1) {
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                ReceiveFingerDown();
            }
        }
    }

    private void OnMouseDrag() {
        if (Input.touchCount == 1) {
            if (Input.GetTouch(0).phase == TouchPhase.Moved) {
                ReceiveFingerMove();
            }
        }
    }

    private void OnMouseUp() {
        if (Input.touchCount == 1) {
            if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                ReceiveFingerUp();
            }
        }
    }

    /// <summary>
    /// With no tool selected, this starts a swipe by storing the screen position; with a tool
    /// selected, it stores the world point for ReceiveFingerUp and leaves canMove unchanged.
    /// </summary>
    void ReceiveFingerDown() {
        if (GameProgress.GetInstance().CurrentTool == GameProgress.ToolSelect.None) {
            fingerStart = Input.mousePosition;
            canMove = true;
        } else {
            originFingerStart = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }

    void ReceiveFingerMove() {
        if (GameProgress.GetInstance().CurrentTool != GameProgress.ToolSelect.None) {
            return;
        }

        if (!canMove) {
            return;
        }
        fingerEnd = Input.mousePosition;
        Vector3 offset = fingerEnd - fingerStart;
        float offsetX = Mathf.Abs(offset.x);
        float offsetY = Mathf.Abs(offset.y);
        MoveDir? moveDir = null;
        // Direction comes from the larger axis of the offset, which must exceed 30 pixels. For
        // example (40, -10) gives Right, (10, -50) gives Down, and (25, 5) or an exact tie such as
        // (40, 40) gives none, so the drag keeps waiting.
        if (offsetX > offsetY && offsetX > 30) {
            moveDir = offset.x > 0 ? MoveDir.Right : MoveDir.Left;
        }
        if (offsetX < offsetY && offsetY > 30) {
            moveDir = offset.y > 0 ? MoveDir.Up : MoveDir.Down;
        }
        if (moveDir == null) {
            return;
        }

        Move(moveDir);
        // With canMove cleared, the rest of this drag does nothing until the next finger down.
        canMove = false;
    }

    /// <summary>
    /// Scissor removal, which acts only when the scissor tool is selected.
    /// </summary>
    void ReceiveFingerUp() {
        if (GameProgress.GetInstance().CurrentTool != GameProgress.ToolSelect.Sccior) {
            return;
        }
        GameProgress.GetInstance().IsReady = false;
        GameObject chooseObj = ChessBoardUtil.GetPieceAt(originFingerStart, ThreeInitManager.Instance.ChessArray);
        // A cell with empty text has nothing to remove, so the tool stays selected.
        if (string.IsNullOrEmpty(chooseObj.GetComponentInChildren<TextMesh>().text)) {
            return;
        }
        GameProgress.GetInstance().CurrentTool = GameProgress.ToolSelect.None;
        (transform.GetComponent<BoxCollider2D>()).enabled = false;
        // The cell is emptied at once and a pooled copy shrinks away in its place; the collider
        // stays off until the shrink ends.
        GameObject putoffChess = CopyFlyAndRmBefore(chooseObj);
        var tweener = putoffChess.transform.DOScale(Vector3.zero, 0.2f);
        // After the shrink, the copy returns to the pool, the scissor use is counted, input is
        // restored, the board is saved and both tool buttons are refreshed.
        tweener.onComplete = () => {
            chessPool.Despawn(putoffChess);
            ThreeUIManager.Instance.ApplyScissorUse("Model3PutoffCount");
            GameProgress.GetInstance().IsReady = true;

            (transform.GetComponent<BoxCollider2D>()).enabled = true;
            ChessSaveStorage.SaveBoard(ThreeInitManager.Instance.ChessArray, "panel3.json");
            TextFontScaler.UpdateButtonInteractable("Model3PutoffCount", ThreeUIManager.Instance.ScciorBtn, ThreeInitManager.Instance.ChessArray);
            TextFontScaler.UpdateButtonInteractable("Model3FreashCount", ThreeUIManager.Instance.FreashBtn, ThreeInitManager.Instance.ChessArray);
        };
        tweener.onPlay = () => {
            // Sound plays only when the Sound preference is exactly 1.
            if (PlayerPrefs.GetInt("Sound") != 1) {
                return;
            }
            ThreeUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/putoff");
            ThreeUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().Play();
        };
    }

    #endregion

    #region 界面功能实现

    /// <summary>
    /// Resets the per-move records so moveRecordList and moreThreeScoreList hold only data from
    /// this swipe; every direction goes on to MoveChess.
    /// </summary>
    private void Move(MoveDir? moveDir) {
        moveRecordList.Clear();
        moreThreeScoreList.Clear();
        if (moveDir != null) {
            switch (moveDir) {
                case MoveDir.Up:
                    MoveChess(moveDir);
                    break;
                case MoveDir.Down:
                    MoveChess(moveDir);
                    break;
                case MoveDir.Right:
                    MoveChess(moveDir);
                    break;
                case MoveDir.Left:
                    MoveChess(moveDir);
                    break;
            }
        }
    }


    private void MoveChess(MoveDir? moveDir) {
        (transform.GetComponent<BoxCollider2D>()).enabled = false;
        GameProgress.GetInstance().IsReady = false;
        if (moveDir != null) {
            switch (moveDir) {
                case MoveDir.Up:
                    // Up and Down pass each first index of ChessArray and walk the second inside
                    // MoveNumber; Left and Right walk the first. The reverse flag picks which end
                    // of the line tiles pack toward.
                    for (int i = 0; i < ThreeInitManager.Instance.ChessArray.GetLength(0); i++) {
                        MoveNumber(false, true, i);
                    }
                    break;
                case MoveDir.Down:
                    for (int i = ThreeInitManager.Instance.ChessArray.GetLength(0) - 1; i > -1; i--) {
                        MoveNumber(true, true, i);
                    }
                    break;
                case MoveDir.Left:
                    for (int j = 0; j < ThreeInitManager.Instance.ChessArray.GetLength(1); j++) {
                        MoveNumber(false, false, j);
                    }
                    break;
                case MoveDir.Right:
                    // The Right loop bounds j with GetLength(0), which matches GetLength(1) only
                    // on a square board.
                    for (int j = ThreeInitManager.Instance.ChessArray.GetLength(0) - 1; j > -1; j--) {
                        MoveNumber(true, false, j);
                    }
                    break;
            }
        }
        // MoveNumber turns the board on after each line; while tiles fly it stays off until
        // CheckOver, and only a swipe that moved nothing leaves it on.
        if (moveRecordList.Count > 0) {
            (transform.GetComponent<BoxCollider2D>()).enabled = false;
        }
    }

    /// <summary>
    /// 传入棋盘上一行的数据，进行逆序、碰撞计算,完事再逆序赋值
    /// </summary>
    void MoveNumber(bool isReverse, bool isVertical, int i) {
        // The copy holds the board's own GameObjects, not their values, so IsCrashed changes the
        // board cells directly; the fixed length of 5 requires five cells per line.
        GameObject[] oneArray = new GameObject[5];
        Array.Clear(oneArray, 0, oneArray.Length);
        for (int j = 0; j < 5; j++) {
            if (!isReverse && isVertical) {
                oneArray[j] = ThreeInitManager.Instance.ChessArray[i, j];
            } else if (isReverse && isVertical) {
                // The reversed cases fill the copy back to front (4 - j), so tiles pack toward the
                // far edge of the row or column.
                oneArray[4 - j] = ThreeInitManager.Instance.ChessArray[i, j];
            } else if (!isReverse && !isVertical) {
                oneArray[j] = ThreeInitManager.Instance.ChessArray[j, i];
            } else if (isReverse && !isVertical) {
                oneArray[4 - j] = ThreeInitManager.Instance.ChessArray[j, i];
            }
        }
        IsCrashed(oneArray);
        // Turned back on after every line; MoveChess turns it off again at the end if anything
        // moved.
        if ((transform.GetComponent<BoxCollider2D>()).enabled == false) {
            (transform.GetComponent<BoxCollider2D>()).enabled = true;
        }
    }

    /// <summary>
    /// 相碰合键
    /// </summary>
    private void IsCrashed(GameObject[] numberArray) {
        // notnull is the write position: the next merge or shift lands on numberArray[notnull].
        // Each nonzero tile at i is paired with the next nonzero tile j after it; a mergeable pair
        // merges onto notnull, otherwise tile i alone shifts to notnull and tile j is handled on a
        // later pass.
        int notnull = 0;
        int findIndex = -1;
        for (int i = 0; i < numberArray.Length; i++) {
            if (i < notnull) { continue; }
            int foundPartner = 0;
            if (numberArray[i].GetComponent<Chess>().RealNum != 0) {
                int one = numberArray[i].GetComponent<Chess>().RealNum;
                for (int j = i + 1; j < numberArray.Length; j++) {
                    if (numberArray[j].GetComponent<Chess>().RealNum != 0) {
                        int two = numberArray[j].GetComponent<Chess>().RealNum;
                        int ifEqual = 0;
                        // IsCrashChessBool uses the same merge rule. For example 3 and 3 merge, 1
                        // and 2 merge, 1 and 1 do not, and 3 and 6 do not.
                        if ((one == two && one != 1 && one != 2) || (one != two && (one == 1 || one == 2) && (two == 1 || two == 2))) {
                            ifEqual = 1;
                        }
                        //要根据相等结果来分
                        if (ifEqual == 1) {
                            findIndex = j;
                            AddNumber(numberArray[i], numberArray[j], numberArray[notnull]);
                        } else {
                            if (i != notnull) {
                                ChangeNumber(numberArray[i], numberArray[notnull]);
                            }
                            findIndex = j;
                        }
                        // Sources become 0 at once while targets keep their old value until their
                        // tween ends, so later passes skip tiles already taken. For example [3, 3,
                        // 6, 0, 0] merges 3+3 onto index 0, skips the emptied index 1, then shifts
                        // 6 to index 1, giving [6, 6, 0, 0, 0].
                        notnull++;
                        foundPartner = 1;
                        break;
                    }
                }
                // No nonzero tile follows, so this is the last tile in the line: it shifts to
                // notnull and the write position resets.
                if (foundPartner == 0) {
                    if (i != notnull) {
                        ChangeNumber(numberArray[i], numberArray[notnull]);
                    }
                    notnull = 0;
                    findIndex = -1;
                }
            }
        }
    }

    /// <summary>
    /// Copies the value, shown number, sprite number and font size from two onto one, then redraws
    /// one; text colour is copied separately in ChangeNumber.
    /// </summary>
    private static void ChangeValue(GameObject one, GameObject two) {
        one.GetComponent<Chess>().RealNum = two.GetComponent<Chess>().RealNum;
        one.GetComponent<Chess>().ShowNum = two.GetComponent<Chess>().ShowNum;
        one.GetComponent<Chess>().SpriteNumber = two.GetComponent<Chess>().SpriteNumber;
        one.GetComponentInChildren<TextMesh>().fontSize = two.GetComponentInChildren<TextMesh>().fontSize;
        ThreeInitManager.Instance.RevealCell(one);
    }

    /// <summary>
    /// Shifts a tile without merging: the source empties now, the target is hidden and recorded
    /// once in moveRecordList, and its value arrives when the 0.15 second fly ends.
    /// </summary>
    private void ChangeNumber(GameObject begin, GameObject targetObject) {
        //移动前数字
        if (PlayerPrefs.GetInt("Sound") == 1) {
            ThreeUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/mode3Move");
            ThreeUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().Play();
        }
        GameObject flyObjBegin = CopyFlyAndRmBefore(begin);
        targetObject.SetActive(false);
        if (moveRecordList.IndexOf(targetObject) == -1) {
            moveRecordList.Add(targetObject);
        }
        var finish = flyObjBegin.transform.DOMove(targetObject.transform.position, 0.15f);
        finish.onComplete += delegate { CompleteDoTweener(flyObjBegin, targetObject); };
        // The text colour is copied when the tween starts, before the target is shown again.
        finish.onPlay += delegate() { targetObject.GetComponentInChildren<TextMesh>().color = flyObjBegin.GetComponentInChildren<TextMesh>().color; };
    }

    /// <summary>
    /// Returns a pooled copy carrying begin's value at begin's position and empties begin. Scale is
    /// reset to one because a despawned copy may have been shrunk to zero by scissor removal. The
    /// caller must despawn the copy.
    /// </summary>
    private GameObject CopyFlyAndRmBefore(GameObject begin) {
        //飞的对象
        GameObject flyObjBegin = chessPool.Spawn(begin.transform.position);
        ChangeValue(flyObjBegin, begin);
        rmBefreFly(begin);
        flyObjBegin.transform.localScale = Vector3.one;
        return flyObjBegin;
    }

    /// <summary>
    /// Zeroes the three number fields, then redraws the cell with RevealCell.
    /// </summary>
    private void rmBefreFly(GameObject begin) {
        begin.GetComponent<Chess>().RealNum = 0;
        begin.GetComponent<Chess>().ShowNum = 0;
        begin.GetComponent<Chess>().SpriteNumber = 0;
        ThreeInitManager.Instance.RevealCell(begin);
    }

    /// <summary>
    /// Only the tween landing on the last recorded target sets isStopMove, and each target is
    /// recorded once, so one move leads to one spawn.
    /// </summary>
    private void CompleteDoTweener(GameObject flyObjBegin, GameObject targetObject) {
        ChangeValue(targetObject, flyObjBegin);
        targetObject.SetActive(true);
        chessPool.Despawn(flyObjBegin);
        if (targetObject == moveRecordList[moveRecordList.Count - 1]) {
            isStopMove = true;
        }
    }

    /// <summary>
    /// 合并数值
    /// </summary>
    private void AddNumber(GameObject objOne, GameObject objTwo, GameObject targetObject) {
        //移动前数字
        if (PlayerPrefs.GetInt("Sound") == 1) {
            ThreeUIManager.Instance.AddMusicManager.GetComponent<AudioSource>().Play();
        }
        if (moveRecordList.IndexOf(targetObject) == -1) {
            moveRecordList.Add(targetObject);
        }
        // Values are read before CopyFlyAndRmBefore zeroes the sources and reach AddResult through
        // the closures.
        int oneNumber = objOne.GetComponent<Chess>().RealNum;
        int twoNumber = objTwo.GetComponent<Chess>().RealNum;
        //***改为setactive false 运算完在激活***
        targetObject.SetActive(false);
        // When objOne already sits on the target, only objTwo flies; otherwise both fly in one
        // sequence and the callback runs after both arrive.
        if (objOne.transform.position == targetObject.transform.position) {
            GameObject flyOne = CopyFlyAndRmBefore(objTwo);
            var finish = flyOne.transform.DOMove(targetObject.transform.position, 0.15f);
            finish.onComplete += () => {
                chessPool.Despawn(flyOne);
                AddResult(targetObject, oneNumber, twoNumber);
            };
        } else {
            GameObject flyOne = CopyFlyAndRmBefore(objOne);
            GameObject flyTwo = CopyFlyAndRmBefore(objTwo);
            //两个Dotween做一个
            var s = DOTween.Sequence();
            var finishOne = flyOne.transform.DOMove(targetObject.transform.position, 0.15f);
            var finishTwo = flyTwo.transform.DOMove(targetObject.transform.position, 0.15f);

            s.Append(finishOne);
            s.Join(finishTwo);
            s.AppendCallback(() => {
                chessPool.Despawn(flyOne);
                chessPool.Despawn(flyTwo);
                AddResult(targetObject, oneNumber, twoNumber);
            });
        }
    }

    /// <summary>
    /// 飞之前的棋子到后边，飞之后的棋子到前边进行加法运算
    /// </summary>
    /// <param name="begin"></param>
    /// <param name="oneNumber"></param>
    /// <param name="twoNumber"></param>
    private void AddResult(GameObject begin, int oneNumber, int twoNumber) {
        // The merged value is the sum. Sums of 6 or more earn points equal to the sum, doubled
        // while CrazyTimeElapsed is above zero. For example, 6+6 with double time scores 24.
        begin.GetComponent<Chess>().RealNum = oneNumber + twoNumber;
        ThreeInitManager.Instance.RevealCell(begin);

        if (oneNumber + twoNumber >= 6) {
            int Multiple = 1;
            if (GameProgress.GetInstance().CrazyTimeElapsed > 0f) {
                Multiple = 2;
            }
            int AddedScore = (oneNumber + twoNumber) * Multiple;
            // The score goes to the mode's totals and leaderboard entry, a popup at the cell, the
            // per-move list and the round score.
            ThreeUIManager.Instance.AddScore("Model3Score", "Model3BestScore", CalbeTor.Configuration.LEADERBOARD_ID[2], AddedScore);
            ThreeUIManager.Instance.ShowScorePop(begin, AddedScore, Multiple);
            moreThreeScoreList.Add(AddedScore);
            GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.AddThree, ThreeUIManager.Instance, AddedScore);
            // crazyTimeStarted takes the result of the last scoring merge in this move. It can stay
            // true from an earlier move, because it is not reset here.
            crazyTimeStarted = GameProgress.GetInstance().TryStartCrazyTime(GameProgress.Mode.AddThree, ThreeUIManager.Instance, .4f);
        }

        // The cell reappears with its sum, and PlayAni then gives it a short pulse.
        begin.SetActive(true);
        StartCoroutine(PlayAni(begin));

        // The same end-of-move signal as in CompleteDoTweener.
        if (begin == moveRecordList[moveRecordList.Count - 1]) {
            isStopMove = true;
        }
    }

    /// <summary>
    /// Waits 0.1 seconds, grows the cell by a tenth over 0.1 seconds, then snaps it back to scale
    /// one.
    /// </summary>
    IEnumerator PlayAni(GameObject obj) {
        yield return new WaitForSeconds(0.1f);
        obj.SetActive(true);
        var tween = obj.transform.DOScale(obj.transform.localScale * 1.1f, 0.1f);
        tween.onComplete = () => {
            obj.transform.localScale = Vector3.one;
        };

    }

    #endregion 界面功能实现

    #region 商店Joker
    /// <summary>
    /// Reached from Update only after a move that changed something.
    /// </summary>
    private void PutNextObj() {
        ClearLastRecord();
        // The popup for the move's best score is skipped while crazyTimeStarted is true; with no
        // scoring merge the popup gets 0.
        if (!crazyTimeStarted) {
            ThreeUIManager.Instance.ShowScorePopup(CompareScoreThan());
        }
        // Collects the positions of empty cells, picks one at random and maps that position back
        // to its cell with GetPieceAt.
        List<Vector3> intermediateList = new List<Vector3>();
        intermediateList.Clear();
        for (int i = 0; i < ThreeInitManager.Instance.ChessArray.GetLength(0); i++) {
            for (int j = 0; j < ThreeInitManager.Instance.ChessArray.GetLength(1); j++) {
                if (ThreeInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum == 0) {
                    intermediateList.Add(ThreeInitManager.Instance.ChessArray[i, j].transform.position);
                }
            }
        }

        int index = UnityEngine.Random.Range(0, intermediateList.Count);
        GameObject chooseObj = ChessBoardUtil.GetPieceAt(intermediateList[index], ThreeInitManager.Instance.ChessArray);
        // The new tile takes the number shown in NextNumberTxt, which ShowNextNumber then
        // replaces.
        chooseObj.GetComponent<Chess>().RealNum = int.Parse(ThreeUIManager.Instance.NextNumberTxt.text);
        ThreeInitManager.Instance.RevealCell(chooseObj);
        // Scale is set to zero just before ScaleCellIn.
        SetBac(chooseObj);
        ThreeInitManager.Instance.ScaleCellIn(chooseObj);
        ThreeUIManager.Instance.ShowNextNumber();
        TextFontScaler.UpdateButtonInteractable("Model3PutoffCount", ThreeUIManager.Instance.ScciorBtn, ThreeInitManager.Instance.ChessArray);
        TextFontScaler.UpdateButtonInteractable("Model3FreashCount", ThreeUIManager.Instance.FreashBtn, ThreeInitManager.Instance.ChessArray);
        // CheckOver runs 0.3 seconds later, after the spawn animation. Until then the collider
        // stays off and IsReady stays false, which blocks further input.
        Invoke("CheckOver", .3f);

    }

    /// <summary>
    /// clear后为对象赋值
    /// </summary>
    private static void ClearLastRecord() {
        // Redraws every cell with RevealCell before the new tile is placed.
        for (int i = 0; i < ThreeInitManager.Instance.ChessArray.GetLength(0); i++) {
            for (int j = 0; j < ThreeInitManager.Instance.ChessArray.GetLength(1); j++) {
                ThreeInitManager.Instance.RevealCell(ThreeInitManager.Instance.ChessArray[i, j]);
            }
        }
    }

    /// <summary>
    /// 返回一个单次游戏中的最大分数
    /// </summary>
    /// <returns></returns>
    private int CompareScoreThan() {
        // Largest entry of moreThreeScoreList, or 0 when it is empty; scoring needs a sum of 6 or
        // more, so 0 means no merge scored. For example [6, 24, 8] gives 24.
        int maxScore = 0;
        if (moreThreeScoreList.Count == 0) {
            return maxScore;
        }
        for (int index = 0; index < moreThreeScoreList.Count; index++) {
            if (moreThreeScoreList[index] > maxScore) {
                maxScore = moreThreeScoreList[index];
            }
        }
        return maxScore;
    }

    private static void SetBac(GameObject choosePutObj) {
        choosePutObj.transform.localScale = Vector3.zero;
    }

    private void CheckOver() {

        // If the game is not over, this saves to panel3.json, records the highest tile and reopens
        // input; if it is over, it saves the result and ends the game, leaving input blocked.
        if (!IsGameOver()) {
            ChessSaveStorage.SaveBoard(ThreeInitManager.Instance.ChessArray, "panel3.json");
            ThreeUIManager.Instance.RecordMaxChessNumber(ThreeInitManager.Instance.ChessArray, "Model3MaxNum");
            (transform.GetComponent<BoxCollider2D>()).enabled = true;
            GameProgress.GetInstance().IsReady = true;
        } else {
            ThreeUIManager.Instance.SaveGameResult("SaveModel3Panel", "Model3MaxNum", "Model3Score",
                 "Model3BestScore", ThreeInitManager.Instance.ChessArray, CalbeTor.Configuration.LEADERBOARD_ID[2]);
            ThreeUIManager.Instance.EndGame(ThreeInitManager.Instance.ChessArray);
        }
    }


    /// <summary>
    /// The game is over only when the board is full and no neighbouring pair can merge.
    /// </summary>
    private bool IsGameOver() {
        for (int i = 0; i < ThreeInitManager.Instance.ChessArray.GetLength(0); i++) {
            for (int j = 0; j < ThreeInitManager.Instance.ChessArray.GetLength(1); j++) {
                if (ThreeInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum == 0) {
                    return false;
                }
            }
        }
        // Each cell is compared with the next cell along each index where one exists; the cell
        // that is last on both indexes is covered by its neighbours' checks. For example, a full 5
        // by 5 board with a 1 next to a 2 anywhere is not over.
        for (int i = 0; i < ThreeInitManager.Instance.ChessArray.GetLength(0); i++) {
            for (int j = 0; j < ThreeInitManager.Instance.ChessArray.GetLength(1); j++) {
                if (j < ThreeInitManager.Instance.ChessArray.GetLength(1) - 1 && i < ThreeInitManager.Instance.ChessArray.GetLength(0) - 1) {
                    if (IsCrashChessBool(ThreeInitManager.Instance.ChessArray[i, j], ThreeInitManager.Instance.ChessArray[i + 1, j]) ||
                        IsCrashChessBool(ThreeInitManager.Instance.ChessArray[i, j], ThreeInitManager.Instance.ChessArray[i, j + 1])) {
                        return false;
                    }
                } else if (j == ThreeInitManager.Instance.ChessArray.GetLength(1) - 1 && i < ThreeInitManager.Instance.ChessArray.GetLength(0) - 1) {
                    if (IsCrashChessBool(ThreeInitManager.Instance.ChessArray[i, j], ThreeInitManager.Instance.ChessArray[i + 1, j])) {
                        return false;
                    }
                } else if (i == ThreeInitManager.Instance.ChessArray.GetLength(0) - 1 && j < ThreeInitManager.Instance.ChessArray.GetLength(1) - 1) {
                    if (IsCrashChessBool(ThreeInitManager.Instance.ChessArray[i, j], ThreeInitManager.Instance.ChessArray[i, j + 1])) {
                        return false;
                    } else {
                        continue;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Uses the same merge rule as IsCrashed. A pair of zeros would also pass, but IsGameOver calls
    /// this only on a full board.
    /// </summary>
    private bool IsCrashChessBool(GameObject one, GameObject two) {
        int ChessOne = one.GetComponent<Chess>().RealNum;
        int ChessTwo = two.GetComponent<Chess>().RealNum;
        if ((ChessOne == ChessTwo && ChessOne != 1 && ChessOne != 2) ||
            (ChessOne != ChessTwo && (ChessOne == 1 || ChessOne == 2) && (ChessTwo == 1 || ChessTwo == 2))) {
            return true;
        }
        return false;
    }

    public void CheckSoundFlag(string key) {
        if (PlayerPrefs.GetInt(key) == 0) {

        }
    }

    #endregion 商店Joker
}
