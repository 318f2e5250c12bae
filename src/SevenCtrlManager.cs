/*
 * Runs the player side of a grid game where equal numbers that touch merge into a higher number,
 * read from the cell GameObjects in SevenInitManager.Instance.ChessArray and their TextMesh text.
 * A drag moves a copy of the waiting piece (single, or a pair that can be rotated) onto empty
 * cells. A drop then floods out the group of connected equal cells, sorts it into distance layers
 * in each Chess.Step and flies pooled copies inward layer by layer. The anchor cell's number goes
 * up by one, and a merge past 7 clears the cells around it. Input is locked by turning off the
 * BoxCollider2D and GameProgress.IsReady at each drop or tap, and each chain turns them back on
 * when it ends. The cloneObj copies, rotateState, combo and the Step values are state that these
 * methods share and expect in this order.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using CalbeTor;
using UnityEngine;

/// <summary>
/// 7  控制管理
/// </summary>
public class SevenCtrlManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts reach this manager through the static field; if several
    /// instances exist, the last one to wake is kept.
    /// </summary>
    public static SevenCtrlManager Instance;

    /// <summary>
    /// Template for the pieces in chessPool; those pooled pieces are the copies that fly or shrink
    /// during scissor removal and merges.
    /// </summary>
    public GameObject ChessPrefab;
    /// <summary>
    /// Index 0 is the single waiting piece and index 1 is the two-piece holder, whose two children
    /// carry the pair; GetNextObject and ShowNewChessArray pick between them by FreshState.
    /// </summary>
    public GameObject[] NewChessArr;

    /// <summary>
    /// Effect object that is moved onto a cell and shown when a merge goes past 7; ResetSevenMode
    /// hides it again.
    /// </summary>
    public GameObject ClearPrefab;
    /// <summary>
    /// Root built by CloneObj(): child 0 copies NewChessArr[0] and child 1 copies NewChessArr[1],
    /// and GetMoveChild relies on that order; the player drags these copies while the holder
    /// originals are hidden.
    /// </summary>
    private Transform cloneObj;
    /// <summary>
    /// Loaded once in Awake; FindSpriteByName takes numbers below 7 from it, while 7 uses a
    /// separate sprite.
    /// </summary>
    private Sprite[] chessSprites;
    /// <summary>
    /// World point where the current touch began; MoveRotateObj measures drag offset from it and
    /// UpGesture compares the release with it to tell a rotation tap from a drag.
    /// </summary>
    private Vector3 mouseBeginPos;

    /// <summary>
    /// Screen point of the last press while the scissors tool is active; the release handler
    /// removes the piece under this press point, not under the release point.
    /// </summary>
    private Vector3 touchsbeginpoint;
    /// <summary>
    /// Built in Awake with 0.7f and advanced by Update each frame; a merge past 7 starts it and
    /// subscribes ResetSevenMode to its TimingHandler.
    /// </summary>
    private Timing merge_timing;

    /// <summary>
    /// Set On by RotateAction for the length of the pair's rotation tweens, and back Off when they
    /// finish; while it is On, pair drags and drops are ignored. The enum default makes it start
    /// Off.
    /// </summary>
    private Toggle rotateState;

    /// <summary>
    /// Cleared when ScanAndMerge starts and set again only when a scan finds no group; while it is
    /// false, ResetSevenMode does not draw a new piece, because the rescan chain takes care of
    /// that.
    /// </summary>
    private bool canCheckCubeList = true;
    /// <summary>
    /// Four local slots around the pair's centre, 0.8 units out: left, up, right, down. A pair
    /// starts at slots 0 and 2 (side by side), and each rotation moves each child to the next index
    /// and wraps 3 to 0; for example, slots 0 and 2 become 1 and 3, a vertical pair.
    /// </summary>
    private readonly Vector3[] rotatePosArr = { new Vector3(-0.8f, 0, 0), new Vector3(0, 0.8f, 0), new Vector3(0.8f, 0, 0), new Vector3(0, -0.8f, 0) };


    /// <summary>
    /// Name given to the root GameObject that holds the drag copies.
    /// </summary>
    private const string pool_obj_name = "cloneObj";
    private GameObjectPool chessPool;
    /// <summary>
    /// Name passed to GameObjectPool when chessPool is created.
    /// </summary>
    private const string chess_pool_name = "ChessPool";
    /// <summary>
    /// World units added to y so the dragged piece sits above the finger; it is applied on pickup,
    /// on every single-piece drag frame, and on pair drags once they pass the rotation threshold.
    /// </summary>
    private const float drag_lift = 2.0f;
    private const float initCubeSize = 1.0f;
    /// <summary>
    /// Count of merges in the current chain; PlayComboClip receives 1 + combo after each merge, and
    /// it is reset to 0 whenever a chain ends.
    /// </summary>
    private int combo;
    /// <summary>
    /// Countdown shared by the three RotateAni tweens, so only the last completion draws a new
    /// piece.
    /// </summary>
    private int rotateCount;

    /// <summary>
    /// Order matters: the sprites, pool and timer must exist before any merge runs, and CloneObj()
    /// needs NewChessArr to be set in the inspector to build the drag copies.
    /// </summary>
    void Awake()
    {
        Instance = this;

        chessSprites = Resources.LoadAll<Sprite>("Sprites/MyAtlas/Chessatlas");
        // Pool built from ChessPrefab with 5 as its size argument; CloneObj(GameObject) spawns
        // from it and the tween callbacks despawn into it.
        chessPool = new GameObjectPool(ChessPrefab, 5, chess_pool_name);
        merge_timing = new Timing(0.7f);

        CloneObj();
    }

    #region boardobj

    /// <summary>
    /// Parameterless overload: it builds the drag root once, at y = -6.45. It is unrelated to
    /// CloneObj(GameObject), which copies a board cell into a pooled piece.
    /// </summary>
    void CloneObj()
    {
        cloneObj = new GameObject(pool_obj_name).transform;
        cloneObj.transform.position = new Vector3(0, -6.45f, 0);
        // The single piece must be created first so that it becomes child 0 and the pair becomes
        // child 1.
        ClneObjChildCube(NewChessArr[0]);
        ClneObjChildCube(NewChessArr[1]);
    }

    /// <summary>
    /// Instantiates a holder template under the drag root at local zero and scales each child to
    /// 0.8, matching the pooled pieces.
    /// </summary>
    void ClneObjChildCube(GameObject _clone)
    {
        GameObject go = Instantiate(_clone);
        go.transform.parent = cloneObj;
        go.transform.localPosition = Vector3.zero;

        for (int i = 0; i < go.transform.childCount; i++)
            go.transform.GetChild(i).transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

        // Only the pair template has two children; putting them at slots 0 and 2 gives RotateCube
        // positions it can find in rotatePosArr.
        if (go.transform.childCount == 2)
        {
            go.transform.GetChild(0).transform.localPosition = rotatePosArr[0];
            go.transform.GetChild(1).transform.localPosition = rotatePosArr[2];
        }
    }

    #endregion

    /// <summary>
    /// Without the per-frame timer update, ResetSevenMode would never fire after a 7-clear and
    /// input would stay locked.
    /// </summary>
    void Update()
    {
        merge_timing.UpdateTiming(Time.deltaTime);
        HandleScissorTap();

        if (Input.GetKeyDown(KeyCode.A))
        {
            // The A key takes one screenshot through ChessBoardUtil.
            ChessBoardUtil.CaptureScreenshotOnce();
        }
    }

    /// <summary>
    /// 点击选择事件
    /// </summary>
    void HandleScissorTap()
    {
        // Only active while the scissors tool is selected. A press stores its screen point, and
        // the following release turns that stored point into a world position and removes the
        // piece in that cell.
        if (GameProgress.GetInstance().CurrentTool == GameProgress.ToolSelect.Sccior)
        {
            if (Input.GetMouseButtonDown(0))
            {
                touchsbeginpoint = Input.mousePosition;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(touchsbeginpoint);
                GameObject moveObj = GetTargetObject(mousePos);
                // A miss or an empty cell returns with the tool still selected, so the player can
                // tap again.
                if (moveObj == null) return;
                if (string.IsNullOrEmpty(moveObj.GetComponentInChildren<TextMesh>().text)) return;
                // The tool is cleared and input locked before the shrink tween, so no drag or
                // second tap can start during the 0.2 s animation.
                GameProgress.GetInstance().CurrentTool = GameProgress.ToolSelect.None;
                GetComponent<BoxCollider2D>().enabled = false;
                GameProgress.GetInstance().IsReady = false;
                // CloneObj moves the cell's number into a pooled copy and empties the cell at
                // once; only the copy shrinks away.
                GameObject clone = CloneObj(moveObj);
                Tween tween = clone.transform.DOScale(Vector3.zero, 0.2f);
                // The sound plays only when the Sound preference equals 1, and it starts together
                // with the tween.
                tween.onPlay = delegate
                {
                    if (PlayerPrefs.GetInt("Sound") == 1)
                    {
                        SevenUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/putoff");
                        SevenUIManager.Instance.OprationMusicManager.GetComponent<AudioSource>().Play();
                    }
                };
                // The board is saved only after the cell is empty, and input is unlocked, the use
                // recorded and the holder shown again only after the copy is back in the pool.
                tween.onComplete = delegate
                {
                    ChessSaveStorage.SaveBoard(SevenInitManager.Instance.ChessArray, "panel7.json");
                    chessPool.Despawn(clone);
                    GameProgress.GetInstance().IsReady = true;
                    GetComponent<BoxCollider2D>().enabled = true;
                    SevenUIManager.Instance.ApplyScissorUse("ModeSevenSccior");
                    ShowNewChessArray();
                    TextFontScaler.UpdateButtonInteractable("ModeSevenSccior", SevenUIManager.Instance.ScciorBtn, SevenInitManager.Instance.ChessArray);
                    TextFontScaler.UpdateButtonInteractable("ModeSevenFreash", SevenUIManager.Instance.FreashBtn, SevenInitManager.Instance.ChessArray);
                };
            }
        }
    }

    /// <summary>
    /// 攻关获取方块
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    private static GameObject GetTargetObject(Vector3 point)
    {
        // Scans rows then columns and returns the first cell whose centre lies within 0.4 × Delta
        // of the point on both axes, a square window 0.8 × Delta wide. With Delta 1.2, a point 0.5
        // away on x misses, so gaps between cells and points off the board give null.
        for (int i = 0; i < SevenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < SevenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                GameObject obj = SevenInitManager.Instance.ChessArray[i, j];
                var objX = obj.transform.position.x;
                var objY = obj.transform.position.y;
                if (Mathf.Abs(objX - point.x) <= SevenInitManager.Instance.Delta * 0.4f && Mathf.Abs(objY - point.y) <= SevenInitManager.Instance.Delta * 0.4f)
                {
                    return obj;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Spawns a pooled piece at the cell's position, copies the cell's look into it and then resets
    /// the cell. The caller owns the returned copy, animates it and despawns it.
    /// </summary>
    private GameObject CloneObj(GameObject moveObj)
    {
        GameObject clone = chessPool.Spawn(moveObj.transform.position);
        clone.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        CopyToTargetCube(clone, moveObj);
        ResetTargetCube(moveObj);
        return clone;
    }

    /// <summary>
    /// 复制信息到目标方块中
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="copyObj"></param>
    private static void CopyToTargetCube(GameObject targetObj, GameObject copyObj)
    {
        // Copies text, text colour, sprite and font size from the first TextMesh and
        // SpriteRenderer in each hierarchy. The sprite tint is not copied, so callers that fill a
        // cell set it to white themselves.
        targetObj.GetComponentInChildren<TextMesh>().text = copyObj.GetComponentInChildren<TextMesh>().text;
        targetObj.GetComponentInChildren<TextMesh>().color = copyObj.GetComponentInChildren<TextMesh>().color;
        targetObj.GetComponentInChildren<SpriteRenderer>().sprite = copyObj.GetComponentInChildren<SpriteRenderer>().sprite;
        targetObj.GetComponentInChildren<TextMesh>().fontSize = copyObj.GetComponentInChildren<TextMesh>().fontSize;

    }

    /// <summary>
    /// 重置
    /// </summary>
    /// <param name="targetObj"></param>
    private static void ResetTargetCube(GameObject targetObj)
    {
        // An empty text is what marks a cell as empty: every IsNullOrEmpty check in this class
        // reads it. The sprite is cleared and tinted EmpColor, which is why a filled cell needs
        // its tint set back to white.
        targetObj.GetComponentInChildren<TextMesh>().text = null;
        targetObj.GetComponentInChildren<TextMesh>().color = Color.white;
        targetObj.GetComponentInChildren<SpriteRenderer>().sprite = null;
        targetObj.GetComponentInChildren<SpriteRenderer>().color = SevenInitManager.Instance.EmpColor;
    }

    /// <summary>
    /// 隐藏所有方块
    /// </summary>
    public void HideNewChessArray()
    {
        // Both holders are hidden; the Rotate button is hidden only in pair mode.
        foreach (var item in NewChessArr)
            item.SetActive(false);

        if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.Two)
        {
            SevenInitManager.Instance.Rotate.gameObject.SetActive(false);
        }
    }

    void ShowNewChessArray()
    {
        // Shows only the holder for the current FreshState, plus the Rotate button for pairs; any
        // other state shows nothing.
        if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.One)
            NewChessArr[0].SetActive(true);
        else if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.Two)
        {
            NewChessArr[1].SetActive(true);
            SevenInitManager.Instance.Rotate.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// first open game and has data
    /// </summary>
    /// <param name="actionKey"></param>
    /// <returns></returns>
    private static bool CheckIsFirstGame(string actionKey)
    {
        // Returns true only when the preference for actionKey is non-zero and at least 6 cells
        // hold a number. A missing key reads as 0 and gives false; a preference of 1 with 5 pieces
        // also gives false.
        int isFirst = PlayerPrefs.GetInt(actionKey);
        if (isFirst == 0) return false;
        int _itemCount = 0;
        for (int i = 0; i < SevenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < SevenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (!string.IsNullOrEmpty(SevenInitManager.Instance.ChessArray[i, j].GetComponentInChildren<TextMesh>().text)) _itemCount++;
            }
        }
        if (_itemCount >= 6)
        {
            return true;
        }
        return false;
    }

    void OnMouseDown()
    {
        // Unity calls this when a press lands on this object's collider, so turning the
        // BoxCollider2D off is what blocks new drags during animations; it is also ignored while a
        // tool is selected.
        if (GameProgress.GetInstance().CurrentTool != GameProgress.ToolSelect.None) return;

        GameProgress.GetInstance().IsReady = false;

        // Only a single touch in the Began phase starts a drag, but IsReady is cleared on any
        // press.
        Vector3 touch_begin_point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The world point comes from Input.mousePosition, while the start test reads the first
        // touch's phase.
        if (Input.touchCount == 1)
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                TouchBegin(touch_begin_point);
            }
    }

    /// <summary>
    /// 触碰开始
    /// </summary>
    /// <param name="touch_begin_point"></param>
    private void TouchBegin(Vector3 touch_begin_point)
    {
        // The start point is stored before MoveObj so that MoveRotateObj and UpGesture can measure
        // from it.
        mouseBeginPos = touch_begin_point;
        MoveObj(touch_begin_point);
    }

    /// <summary>
    /// mode
    /// </summary>
    /// <param name="touch_begin_point"></param>
    private void MoveObj(Vector3 touch_begin_point)
    {
        // Single mode: the collider is off while the copy takes the holder's number, the holder is
        // hidden, and the copy tweens in 0.1 s to the finger plus drag_lift; completion turns the
        // collider back on.
        if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.One)
        {
            GetComponent<BoxCollider2D>().enabled = false;

            GameObject moveObj = cloneObj.GetChild(0).gameObject;

            GameObject newNext = cloneObj.GetChild(0).transform.GetChild(0).gameObject;
            CopyToTargetCube(newNext, NewChessArr[0].transform.GetChild(0).gameObject);
            NewChessArr[0].SetActive(false);

            moveObj.SetActive(true);
            touch_begin_point.z = 0;
            // Lifts the piece drag_lift world units above the finger so it stays visible while
            // dragging.
            touch_begin_point.y += drag_lift;
            Tween _tween = moveObj.transform.DOMove(touch_begin_point, 0.1f);
            _tween.onComplete = delegate
            {
                GetComponent<BoxCollider2D>().enabled = true;
            };
            _tween.Play();
        }
        else if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.Two)
        {
            // A pair cannot be picked up while its rotation tweens are running.
            if (this.rotateState != Toggle.Off) return;

            GameObject moveObj = cloneObj.GetChild(1).gameObject;

            GameObject childNext = cloneObj.GetChild(1).transform.GetChild(0).gameObject;
            GameObject childNextOne = cloneObj.GetChild(1).transform.GetChild(1).gameObject;

            // Numbers and local positions are both copied, so the dragged pair matches the
            // holder's current rotation; for example, a holder rotated to slots 1 and 3 gives a
            // vertical drag copy.
            CopyToTargetCube(childNext, NewChessArr[1].transform.GetChild(0).gameObject);
            CopyToTargetCube(childNextOne, NewChessArr[1].transform.GetChild(1).gameObject);

            ResetChildPos(childNext, NewChessArr[1].transform.GetChild(0).gameObject);
            ResetChildPos(childNextOne, NewChessArr[1].transform.GetChild(1).gameObject);

            NewChessArr[1].SetActive(false);

            moveObj.SetActive(true);
            // The pair copy snaps onto the holder without drag_lift; the lift is added only once
            // MoveRotateObj decides the touch is a real drag.
            moveObj.transform.position = NewChessArr[1].transform.position;
        }
    }

    /// <summary>
    /// Copies the second object's local position onto the first.
    /// </summary>
    private void ResetChildPos(GameObject defaultChild, GameObject changeChild)
    {
        defaultChild.transform.localPosition = changeChild.transform.localPosition;
    }

    void OnMouseDrag()
    {
        // Same gating as OnMouseDown; only the Moved phase of a single touch drives the piece.
        if (GameProgress.GetInstance().CurrentTool != GameProgress.ToolSelect.None) return;
        var drag_point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.touchCount == 1)
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                MoveObjDrag(drag_point);
            }
    }

    private void MoveObjDrag(Vector3 drag_point)
    {
        // The single piece follows the finger directly each frame, lifted by drag_lift; the pair
        // goes through MoveRotateObj, which first tells a tap from a drag.
        if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.One)
        {
            drag_point.z = 0;
            drag_point.y += drag_lift;
            GameObject movingObj = GetMoveChild();
            if (movingObj == null) return;
            movingObj.transform.position = drag_point;
        }
        else if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.Two)
        {
            if (this.rotateState != Toggle.Off) return;

            MoveRotateObj(drag_point);
        }
    }

    /// <summary>
    /// 计算偏移量的移动
    /// </summary>
    /// <param name="drag_point"></param>
    private void MoveRotateObj(Vector3 drag_point)
    {
        // While the Rotate button is visible, a movement under 1 world unit on both axes only
        // shifts the pair by the raw offset from the holder. For example, a start at (0, -6) and a
        // finger at (0.3, -5.8) moves it by (0.3, 0.2). Once either axis reaches 1, the button is
        // hidden and the pair tweens to the lifted finger point; after that, every frame tweens
        // there.
        GameObject moveObj = GetMoveChild();
        float xVal = Mathf.Abs(drag_point.x - mouseBeginPos.x);
        float yVal = Mathf.Abs(drag_point.y - mouseBeginPos.y);
        if (SevenInitManager.Instance.Rotate.gameObject.activeInHierarchy)
        {
            if (xVal < 1 && yVal < 1)
            {
                float disX = drag_point.x - mouseBeginPos.x;
                float disY = drag_point.y - mouseBeginPos.y;
                Vector3 changePos = new Vector3(NewChessArr[1].transform.position.x + disX, NewChessArr[1].transform.position.y + disY, 0);
                moveObj.transform.position = changePos;
            }
            else
            {
                // Hiding Rotate is the switch UpGesture reads: visible means the release is a
                // rotation tap, hidden means it is a drop.
                SevenInitManager.Instance.Rotate.gameObject.SetActive(false);
                drag_point.z = 0;
                drag_point.y += drag_lift;
                GetComponent<BoxCollider2D>().enabled = false;
                Tween _tween = moveObj.transform.DOMove(drag_point, 0.3f);
                _tween.onComplete = delegate
                {
                    GetComponent<BoxCollider2D>().enabled = true;
                };
                _tween.Play();
            }
        }
        else
        {
            drag_point.z = 0;
            drag_point.y += drag_lift;
            Tween _tween = moveObj.transform.DOMove(drag_point, 0.3f);
            _tween.Play();
        }
    }

    /// <summary>
    /// 根据模式获取物体
    /// </summary>
    /// <returns></returns>
    private GameObject GetMoveChild()
    {
        // FreshState One maps to drag copy 0 and Two to drag copy 1; other states give null, which
        // callers check in MoveObjDrag and BackMoveingObj.
        switch (GameProgress.GetInstance().FreshState)
        {
            case GameProgress.ModeSevenFreashCount.One:
                return cloneObj.GetChild(0).gameObject;
            case GameProgress.ModeSevenFreashCount.Two:
                return cloneObj.GetChild(1).gameObject;
            default:
                return null;
        }
    }

    void OnMouseUp()
    {
        if (GameProgress.GetInstance().CurrentTool != GameProgress.ToolSelect.None) return;
        if (Input.touchCount == 1)
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // Passes the touch's screen position; UpGesture converts it to world space only in
                // the rotation-tap branch.
                UpGesture((Vector3)Input.GetTouch(0).position);
            }
    }

    /// <summary>
    /// 触碰结束
    /// </summary>
    /// <param name="touch_up_point"></param>
    private void UpGesture(Vector3 touch_up_point)
    {
        // Input is locked first. Each branch unlocks later through BackMoveingObj, RotateObjAni,
        // or the end of a merge chain in FinishTurn, ScanAndMerge or ResetSevenMode.
        GetComponent<BoxCollider2D>().enabled = false;
        GameProgress.GetInstance().IsReady = false;

        if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.One)
        {
            // The drop cell is found from the dragged child's world position, which is drag_lift
            // above the finger, so the piece lands where it is drawn.
            Vector3 up = GetMoveChild().transform.GetChild(0).position;
            //拿到目标方块
            if (GetTargetObject(up) != null)
            {
                GameObject targetObject = GetTargetObject(up);
                // Only an empty cell takes the piece. Its tint is forced to white because an
                // emptied cell keeps EmpColor, the copy goes back to the holder position hidden,
                // and RotateNextCube starts the merge check from that cell.
                if (string.IsNullOrEmpty(targetObject.GetComponentInChildren<TextMesh>().text))
                {
                    SevenUIManager.Instance.PlayComboClip(0);
                    CopyToTargetCube(targetObject, GetMoveChild().transform.GetChild(0).gameObject);
                    if (targetObject.GetComponentInChildren<SpriteRenderer>().color != Color.white)
                        targetObject.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                    GetMoveChild().transform.position = NewChessArr[0].transform.position;
                    GetMoveChild().SetActive(false);
                    RotateNextCube(targetObject);
                }
                else
                {
                    BackMoveingObj();
                }
            }
            else
            {
                BackMoveingObj();
            }
        }
        else if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.Two)
        {
            // Rotate is still showing only if the drag never passed the 1-unit threshold, so this
            // release counts as a rotation tap.
            if (SevenInitManager.Instance.Rotate.gameObject.activeInHierarchy)
            {
                Vector3 points = Camera.main.ScreenToWorldPoint(touch_up_point);
                SevenUIManager.Instance.PlayComboClip(1);

                // Only a release at exactly the start point skips the 0.2 s slide back to local
                // zero; either way the copy is hidden, the holder shown, and the holder's children
                // rotated.
                if (points == mouseBeginPos)
                {
                    cloneObj.transform.GetChild(1).gameObject.SetActive(false);
                    NewChessArr[1].SetActive(true);
                    RotateAction();
                }
                else
                {
                    GetMoveChild().transform.DOLocalMove(Vector3.zero, 0.2f).onComplete = delegate
                    {
                        cloneObj.transform.GetChild(1).gameObject.SetActive(false);
                        NewChessArr[1].SetActive(true);
                        RotateAction();
                    };
                }

            }
            else if (rotateState == Toggle.Off)
            {
                Vector3 up = GetMoveChild().transform.GetChild(0).position;
                Vector3 upChild = GetMoveChild().transform.GetChild(1).position;
                if (GetTargetObject(up) && GetTargetObject(upChild))
                {
                    GameObject targetObject = GetTargetObject(up);
                    GameObject targetObjectChild = GetTargetObject(upChild);
                    if (string.IsNullOrEmpty(targetObject.GetComponentInChildren<TextMesh>().text) && string.IsNullOrEmpty(targetObjectChild.GetComponentInChildren<TextMesh>().text))
                    {
                        SevenUIManager.Instance.PlayComboClip(0);
                        CopyToTargetCube(targetObject, GetMoveChild().transform.GetChild(0).gameObject);
                        CopyToTargetCube(targetObjectChild, GetMoveChild().transform.GetChild(1).gameObject);
                        if (targetObject.GetComponentInChildren<SpriteRenderer>().color != Color.white)
                            targetObject.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                        if (targetObjectChild.GetComponentInChildren<SpriteRenderer>().color != Color.white)
                            targetObjectChild.GetComponentInChildren<SpriteRenderer>().color = Color.white;

                        // After placing, both the copy and the holder return to slots 0 and 2 and
                        // the copy is re-centred, so the next pair starts side by side whatever
                        // rotation was used.
                        GetMoveChild().transform.GetChild(0).transform.localPosition = rotatePosArr[0];
                        GetMoveChild().transform.GetChild(1).transform.localPosition = rotatePosArr[2];
                        NewChessArr[1].transform.GetChild(0).transform.localPosition = rotatePosArr[0];
                        NewChessArr[1].transform.GetChild(1).transform.localPosition = rotatePosArr[2];

                        cloneObj.transform.GetChild(1).transform.localPosition = Vector3.zero;

                        GetMoveChild().SetActive(false);
                        // ExchangeNumberObj decides which of the two filled cells is merged first.
                        ExchangeNumberObj(targetObject, targetObjectChild);
                    }
                    else
                    {
                        BackMoveingObj();
                    }
                }
                else
                {
                    BackMoveingObj();
                }
            }
        }
    }

    /// <summary>
    /// Looks for the first cell, in row order, whose connected equal group has at least 3 members,
    /// and starts merges toward it with isFreash true; that chain calls InvokeScan again. When no
    /// group is left, it unlocks input, ends the combo, saves, and restores the waiting piece.
    /// </summary>
    public void ScanAndMerge()
    {
        bool _hasData = false;
        canCheckCubeList = false;
        List<GameObject> _arr = new List<GameObject>();
        _arr.Clear();
        for (int i = 0; i < SevenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            // After a group is found, the inner break leaves the column loop and this check ends
            // the scan, so each pass merges only one group.
            if (_hasData) return;
            for (int j = 0; j < SevenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                _arr.Add(SevenInitManager.Instance.ChessArray[i, j]);
                // An empty cell returns from GetObjCloneList at once, leaving one entry, which the
                // size check clears.
                GetObjCloneList(SevenInitManager.Instance.ChessArray[i, j], _arr);
                if (_arr.Count < 3)
                {
                    _arr.Clear();
                }
                else
                {
                    List<GameObject> backList = new List<GameObject>(_arr);
                    Dictionary<int, List<GameObject>> _backListDic = new Dictionary<int, List<GameObject>>();
                    GetStepCubeList(_backListDic, backList, _arr);
                    // Index 0 is the anchor that receives the merge, so only the other members
                    // move.
                    for (int a = 1; a < _arr.Count; a++)
                    {
                        Chess _chess = _arr[a].GetComponent<Chess>();
                        // The number of dictionary keys is the number of distance layers;
                        // MergeNewObjAction uses it to stagger delays.
                        CheckInNeighbor(_chess, _arr, _backListDic.Keys.Count, _arr.Count, true);
                    }
                    _hasData = true;
                    break;
                }
            }
        }
        if (_hasData) return;
        canCheckCubeList = true;
        GameProgress.GetInstance().IsReady = true;
        SevenUIManager.Instance.CtrlManager.GetComponent<BoxCollider2D>().enabled = true;
        GameProgress.GetInstance().CurrentTool = GameProgress.ToolSelect.None;
        combo = 0;
        ChessSaveStorage.SaveBoard(SevenInitManager.Instance.ChessArray, "panel7.json");
        if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.One)
        {
            SevenInitManager.Instance.NewChessArray[0].SetActive(true);
        }
        else
        {
            // In pair mode the pair holder comes back only while an empty cell exists; otherwise
            // DrawNewChess is called with the highest number on the board.
            if (SevenInitManager.Instance.HasEmptyCell())
            {
                SevenInitManager.Instance.NewChessArray[1].SetActive(true);
                SevenInitManager.Instance.Rotate.gameObject.SetActive(true);
            }
            else
            {
                SevenInitManager.Instance.DrawNewChess(GetMaxValue());
                if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.One)
                {
                    if (SevenInitManager.Instance.Rotate.gameObject.activeInHierarchy)
                    {
                        SevenInitManager.Instance.Rotate.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks the group around a cell that was just filled or raised. Under 3 ends the chain: the
    /// combo effect is shown unless the round is passed, the combo resets, FinishTurn runs and
    /// crazy time may start. Otherwise the group merges into this cell with isFreash false, and
    /// MergeItemOne comes back here through PlaceChessRoutine, so merges repeat while the cell
    /// keeps forming groups of 3 or more.
    /// </summary>
    private void RotateNextCube(GameObject cubeObj)
    {
        List<GameObject> _arr = new List<GameObject> { cubeObj };
        GetObjCloneList(cubeObj, _arr);
        if (_arr.Count < 3)
        {
            bool _roundPassed = GameProgress.GetInstance().IsRoundPassed(GameProgress.Mode.MergeSeven);
            if (!_roundPassed)
                SevenUIManager.Instance.ShowGoodEffect(combo, null);
            combo = 0;
            FinishTurn();
            GameProgress.GetInstance().TryStartCrazyTime(GameProgress.Mode.MergeSeven, SevenUIManager.Instance, 0.1f);
        }
        else
        {
            List<GameObject> backList = new List<GameObject>(_arr);
            Dictionary<int, List<GameObject>> _backListDic = new Dictionary<int, List<GameObject>>();
            GetStepCubeList(_backListDic, backList, _arr);
            for (int i = 1; i < _arr.Count; i++)
            {
                Chess _chess = _arr[i].GetComponent<Chess>();
                CheckInNeighbor(_chess, _arr, _backListDic.Keys.Count, _arr.Count, false);
            }
        }
    }

    /// <summary>
    /// Depth-first flood fill over NeighborList that adds every non-empty neighbour whose parsed
    /// number equals this cell's. The IndexOf test stops revisits; the caller must have put the
    /// start cell in the list. Example: a 3 placed beside a line of two 3s gives [placed, near,
    /// far].
    /// </summary>
    private static void GetObjCloneList(GameObject _cubeObj, List<GameObject> _arr)
    {
        if (string.IsNullOrEmpty(_cubeObj.GetComponentInChildren<TextMesh>().text)) return;
        for (int i = 0; i < _cubeObj.GetComponent<Chess>().NeighborList.Count; i++)
        {
            if (!string.IsNullOrEmpty(_cubeObj.GetComponent<Chess>().NeighborList[i].GetComponentInChildren<TextMesh>().text))
            {
                if (int.Parse(_cubeObj.GetComponentInChildren<TextMesh>().text) == int.Parse(_cubeObj.GetComponent<Chess>().NeighborList[i].GetComponentInChildren<TextMesh>().text))
                {
                    if (_arr.IndexOf(_cubeObj.GetComponent<Chess>().NeighborList[i]) == -1)
                    {
                        _arr.Add(_cubeObj.GetComponent<Chess>().NeighborList[i]);
                        GetObjCloneList(_cubeObj.GetComponent<Chess>().NeighborList[i], _arr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A full board saves the result under the LEADERBOARD_ID[3] entry and ends the game. Otherwise
    /// the turn is closed: steps reset, Chess values synced, the board saved, the top number
    /// recorded, input unlocked, a new piece drawn and the tool buttons refreshed.
    /// </summary>
    private void FinishTurn()
    {
        if (CheckCubeIsFull())
        {
            SevenUIManager.Instance.SaveGameResult("ModeSevenInit", "ModeSevenNumber", "ModeSevenScore", "ModeSevenBest", SevenInitManager.Instance.ChessArray, CalbeTor.Configuration.LEADERBOARD_ID[3]);
            SevenUIManager.Instance.EndGame(SevenInitManager.Instance.ChessArray);
        }
        else
        {
            ResetStep();
            ClearListen();
            ChessSaveStorage.SaveBoard(SevenInitManager.Instance.ChessArray, "panel7.json");
            SevenUIManager.Instance.RecordMaxChessNumber(SevenInitManager.Instance.ChessArray, "ModeSevenNumber");
            GetComponent<BoxCollider2D>().enabled = true;
            GameProgress.GetInstance().IsReady = true;
            SevenInitManager.Instance.DrawNewChess(GetMaxValue());
            TextFontScaler.UpdateButtonInteractable("ModeSevenSccior", SevenUIManager.Instance.ScciorBtn, SevenInitManager.Instance.ChessArray);
            TextFontScaler.UpdateButtonInteractable("ModeSevenFreash", SevenUIManager.Instance.FreashBtn, SevenInitManager.Instance.ChessArray);
        }
    }

    /// <summary>
    /// 判断是否有空格
    /// </summary>
    /// <returns></returns>
    private bool CheckCubeIsFull()
    {
        // Returns false at the first cell with empty text, so true means every cell holds a
        // number.
        for (int i = 0; i < SevenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < SevenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (string.IsNullOrEmpty(SevenInitManager.Instance.ChessArray[i, j].GetComponentInChildren<TextMesh>().text))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 重置步数
    /// </summary>
    private void ResetStep()
    {
        // -1 marks a cell as outside every layer; CheckInNeighbor and MergeCubeObj compare Step
        // values, so stale ones from an earlier group would send pieces the wrong way.
        for (int i = 0; i < SevenInitManager.Instance.ChessArray.GetLength(0); i++)
            for (int j = 0; j < SevenInitManager.Instance.ChessArray.GetLength(1); j++)
                SevenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().Step = -1;
    }

    /// <summary>
    /// Puts the anchor _arr[0] alone in layer 0, takes it off backList, and lets GetCloneList build
    /// the other layers by distance. For a line A-B-C anchored at A, the result is {0:[A], 1:[B],
    /// 2:[C]} and the key count is 3.
    /// </summary>
    private void GetStepCubeList(Dictionary<int, List<GameObject>> _backListDic, List<GameObject> backList, List<GameObject> _arr)
    {
        _backListDic.Clear();
        List<GameObject> _backList = new List<GameObject>();
        _backList.Add(backList[0]);
        _arr[0].GetComponent<Chess>().Step = 0;
        _backListDic.Add(_arr[0].GetComponent<Chess>().Step, _backList);
        backList.RemoveAt(0);
        GetCloneList(backList, _backListDic, 0);

    }


    /// <summary>
    /// 得到克隆集合
    /// </summary>
    /// <param name="backList"></param>
    /// <param name="_backListDic"></param>
    private void GetCloneList(List<GameObject> backList, Dictionary<int, List<GameObject>> _backListDic, int step)
    {
        // Breadth-first layering: every remaining cell next to any cell of layer step gets Step
        // step + 1 and joins that layer, and is then removed from backList before the call
        // recurses. It stops when layer step does not exist, meaning the previous pass added
        // nobody.
        if (backList == null || _backListDic == null) return;
        int _step = step + 1;
        List<GameObject> _stepParentList = new List<GameObject>();
        _stepParentList.Clear();
        List<int> _tmpKey = new List<int>();
        if (_backListDic.Count > 0)
        {
            foreach (KeyValuePair<int, List<GameObject>> vp in _backListDic)
            {
                if (vp.Key == step)
                    _tmpKey.Add(vp.Key);
            }
        }
        if (_tmpKey.Count != 0)
        {
            List<GameObject> _stepList = GetStepObjList(step, _backListDic);
            for (int j = 0; j < _stepList.Count; j++)
            {
                for (int i = 0; i < backList.Count; i++)
                {
                    if (_stepList[j].GetComponent<Chess>().NeighborList.IndexOf(backList[i]) != -1)
                    {
                        // The first member of a new layer stores _stepParentList itself under the
                        // new key and later members are added to that same list, so the removal
                        // loop below sees every cell placed in this layer.
                        if (!_backListDic.ContainsKey(_step))
                        {
                            backList[i].GetComponent<Chess>().Step = _step;
                            _stepParentList.Add(backList[i]);
                            _backListDic.Add(_step, _stepParentList);
                        }
                        else
                        {
                            backList[i].GetComponent<Chess>().Step = _step;
                            _backListDic[_step].Add(backList[i]);
                        }
                    }
                }
            }
            for (int i = 0; i < _stepParentList.Count; i++)
            {
                for (int j = 0; j < backList.Count; j++)
                {
                    if (backList[j] == _stepParentList[i])
                    {
                        backList.RemoveAt(j);
                    }
                }
            }
            GetCloneList(backList, _backListDic, _step);
        }
    }

    /// <summary>
    /// 获得当前步数的集合
    /// </summary>
    /// <param name="step"></param>
    /// <param name="_backListDic"></param>
    /// <returns></returns>
    private List<GameObject> GetStepObjList(int step, Dictionary<int, List<GameObject>> _backListDic)
    {
        // Returns the layer's list or null; GetCloneList calls it only after finding the key.
        List<GameObject> _stepList = new List<GameObject>();
        _stepList.Clear();
        if (_backListDic.TryGetValue(step, out _stepList) == true)
        {
            return _stepList;
        }
        return null;
    }

    /// <summary>
    /// 当前节点层和邻居层，相邻并步数一致就移动
    /// </summary>
    /// <param name="_chess"></param>
    /// <param name="_arr"></param>
    /// <param name="_step"></param>
    private void CheckInNeighbor(Chess _chess, List<GameObject> _arr, int _step, int _listCount, bool _isFreash)
    {
        // For one group member, finds the members that are its neighbours and exactly one layer
        // closer to the anchor, and sends a copy of it to each. Example: C at Step 2 next to B at
        // Step 1 flies to B. The member itself is skipped by comparing names, so cells need
        // distinct names.
        for (int i = 0; i < _arr.Count; i++)
        {
            if (!_arr[i].name.Equals(_chess.transform.name))
            {
                if (_chess.NeighborList.IndexOf(_arr[i]) != -1)
                {
                    if (_chess.Step - 1 == _arr[i].GetComponent<Chess>().Step)
                    {
                        MergeNewObjAction(_chess.gameObject, _arr[i], _step, _listCount, _isFreash);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 执行合并移动动作
    /// </summary>
    /// <param name="clickObj"></param>
    /// <param name="targetObj"></param>
    /// <param name="_step"></param>
    /// <param name="_listCount"></param>
    private void MergeNewObjAction(GameObject clickObj, GameObject targetObj, int _step, int _listCount, bool isFreash)
    {
        // CloneObj empties clickObj at once and its copy flies in 0.15 s. The delay (_step - Step)
        // × 0.15 sends the outer layers first: with 3 layers, Step 2 waits 0.15 s and Step 1 waits
        // 0.3 s, so each layer moves after the one behind it has arrived.
        GameObject clone = CloneObj(clickObj);
        Tween _tween = clone.transform.DOMove(targetObj.transform.position, 0.15f);
        _tween.SetEase(Ease.Linear);
        _tween.SetDelay((_step - clickObj.GetComponent<Chess>().Step) * 0.15f);
        _tween.onComplete = delegate
        {
            MergeCubeObj(clone, targetObj, _listCount, isFreash);
        };
    }

    /// <summary>
    /// 合并方块  执行加法
    /// </summary>
    /// <param name="clone"></param>
    /// <param name="targetObj"></param>
    /// <param name="_listCount"></param>
    /// <param name="isFreash"></param>
    private void MergeCubeObj(GameObject clone, GameObject targetObj, int _listCount, bool isFreash)
    {
        // The copy is despawned on arrival, and only an arrival at the anchor (Step 0) changes a
        // number. Because the merge methods call ResetStep first, the anchor's Step becomes -1 and
        // later arrivals at it do nothing.
        chessPool.Despawn(clone);
        if (isFreash)
        {
            if (targetObj.GetComponent<Chess>().Step == 0)
            {
                MergeItemIsFreash(targetObj, _listCount);
            }
            return;
        }
        if (targetObj.GetComponent<Chess>().Step == 0)
        {
            MergeItemOne(targetObj, _listCount);
        }
    }

    /// <summary>
    /// （分享）合并是刷新
    /// </summary>
    /// <param name="targetObj"></param>
    private void MergeItemIsFreash(GameObject targetObj, int _listCount)
    {
        // Score is the old number times the group size, doubled during crazy time. For example,
        // three 4s during crazy time give 4 × 3 × 2 = 24 and the cell becomes 5. Below 7 the
        // number is raised, at 7 it gets its own sprite, and above 7 the clear path runs. Here the
        // follow-up is a full rescan of the board.
        ResetStep();
        int score = int.Parse(targetObj.GetComponentInChildren<TextMesh>().text) * _listCount;
        int _num = int.Parse(targetObj.GetComponentInChildren<TextMesh>().text) + 1;
        int multiple = 1;
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0f)
            multiple = 2;
        score = score * multiple;
        if (_num < 7)
        {
            targetObj.GetComponentInChildren<TextMesh>().text = _num.ToString();
            targetObj.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(chessSprites, _num);

            SetValueByClone(targetObj, score, multiple);
            GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.MergeSeven, SevenUIManager.Instance, score);

            combo++;
            SevenUIManager.Instance.PlayComboClip(1 + combo);
            // Invoke looks up InvokeScan by name, so renaming that method would silently stop the
            // chain.
            Invoke("InvokeScan", 0.1f);
        }
        else if (_num == 7)
        {
            targetObj.GetComponentInChildren<TextMesh>().text = _num.ToString();
            targetObj.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/BG/y");
            SetValueByClone(targetObj, score, multiple);
            GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.MergeSeven, SevenUIManager.Instance, score);
            combo++;
            SevenUIManager.Instance.PlayComboClip(1 + combo);
            Invoke("InvokeScan", 0.1f);
        }
        else
        {
            ClearPrefab.transform.position = targetObj.transform.position;
            ClearPrefab.SetActive(true);
            SevenUIManager.Instance.ShowGoodEffect(null, targetObj);
            merge_timing.BeginTiming();
            // ResetSevenMode runs when the 0.7 timer started here fires, after ScoreMergeRoutine
            // has cleared the cells.
            merge_timing.TimingHandler += ResetSevenMode;
            StartCoroutine(ScoreMergeRoutine(targetObj, score, true));
        }
    }

    /// <summary>
    /// 合并不是刷新的
    /// </summary>
    /// <param name="targetObj"></param>
    private void MergeItemOne(GameObject targetObj, int _listCount)
    {
        // Same scoring and raise as MergeItemIsFreash, but the follow-up re-checks only the raised
        // cell through PlaceChessRoutine instead of rescanning the board.
        ResetStep();
        int score = int.Parse(targetObj.GetComponentInChildren<TextMesh>().text) * _listCount;
        int _num = int.Parse(targetObj.GetComponentInChildren<TextMesh>().text) + 1;
        int multiple = 1;
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0f)
            multiple = 2;
        score = score * multiple;
        if (_num < 7)
        {
            targetObj.GetComponentInChildren<TextMesh>().text = _num.ToString();
            targetObj.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(chessSprites, _num);

            SetValueByClone(targetObj, score, multiple);
            GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.MergeSeven, SevenUIManager.Instance, score);
            combo++;
            SevenUIManager.Instance.PlayComboClip(1 + combo);
            StartCoroutine(PlaceChessRoutine(targetObj));
        }
        else if (_num == 7)
        {
            targetObj.GetComponentInChildren<TextMesh>().text = _num.ToString();
            targetObj.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/BG/y");
            SetValueByClone(targetObj, score, multiple);
            GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.MergeSeven, SevenUIManager.Instance, score);
            combo++;
            SevenUIManager.Instance.PlayComboClip(1 + combo);
            StartCoroutine(PlaceChessRoutine(targetObj));
        }
        else
        {
            ClearPrefab.transform.position = targetObj.transform.position;
            ClearPrefab.SetActive(true);
            SevenUIManager.Instance.ShowGoodEffect(null, targetObj);

            merge_timing.BeginTiming();
            merge_timing.TimingHandler += ResetSevenMode;
            StartCoroutine(ScoreMergeRoutine(targetObj, score));
        }
    }

    /// <summary>
    /// The 0.1 s wait lets the raised number show before the next group check starts from it.
    /// </summary>
    IEnumerator PlaceChessRoutine(GameObject _object)
    {
        yield return new WaitForSeconds(0.1f);
        RotateNextCube(_object);
    }

    /// <summary>
    /// 执行7处理
    /// </summary>
    /// <returns></returns>
    IEnumerator ScoreMergeRoutine(GameObject targetObj, int score, bool isFreash = false)
    {
        // After 0.4 s, GetValueByClone sums and empties the up to 8 cells around the target, and
        // the target itself is emptied. Its score is already doubled in crazy time, so only the
        // sum is multiplied here. For example, a sum of 10 and a score of 21 with no crazy time
        // add 31.
        yield return new WaitForSeconds(0.4f);
        int _value = GetValueByClone(targetObj);
        int _tmpTotal = _value + score;
        ResetTargetCube(targetObj);
        int multiple = 1;
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0f)
            multiple = 2;
        // The merge's own score is already multiplied; only the cleared cells' sum is multiplied
        // here.
        _tmpTotal = _value * multiple + score;
        SetValueByClone(targetObj, _tmpTotal, multiple);
        GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.MergeSeven, SevenUIManager.Instance, _tmpTotal);
        Debug.Log("---------------------------------merge seven");
        GameProgress.GetInstance().TryStartCrazyTime(GameProgress.Mode.MergeSeven, SevenUIManager.Instance, 0.5f);

        // In the scan-driven path the holders and Rotate are hidden and the board is rescanned
        // after 0.2 s; ScanAndMerge shows them again when no group is left.
        if (isFreash)
        {
            if (SevenInitManager.Instance.NewChessArray[0].activeInHierarchy)
            {
                SevenInitManager.Instance.NewChessArray[0].SetActive(false);
            }
            if (SevenInitManager.Instance.NewChessArray[1].activeInHierarchy)
            {
                SevenInitManager.Instance.NewChessArray[1].SetActive(false);
            }
            if (SevenInitManager.Instance.Rotate.gameObject.activeInHierarchy)
            {
                SevenInitManager.Instance.Rotate.gameObject.SetActive(false);
            }
            Invoke("InvokeScan", 0.2f);
        }
        else
        {
            // The board is saved once the clear has emptied its cells.
            ClearListen();
            ChessSaveStorage.SaveBoard(SevenInitManager.Instance.ChessArray, "panel7.json");
        }
    }

    private void InvokeScan()
    {
        ScanAndMerge();
    }

    /// <summary>
    /// Shows the score popup, adds the points to the mode's score and best, and records the highest
    /// number on the board.
    /// </summary>
    private void SetValueByClone(GameObject clone, int addValue, int multiple = 1)
    {
        SevenUIManager.Instance.ShowScorePop(clone, addValue, multiple);
        SevenUIManager.Instance.AddScore("ModeSevenScore", "ModeSevenBest", CalbeTor.Configuration.LEADERBOARD_ID[3], addValue);
        SevenUIManager.Instance.RecordMaxChessNumber(SevenInitManager.Instance.ChessArray, "ModeSevenNumber");
    }

    /// <summary>
    /// Finds the cell's grid index, collects its neighbours with ListenObjValue, then adds up and
    /// empties every neighbour that holds a number. A corner cell has 3 neighbours, so at most 3
    /// numbers are summed there.
    /// </summary>
    private int GetValueByClone(GameObject clone)
    {
        int _value = 0;
        List<GameObject> arr = new List<GameObject>();
        for (int i = 0; i < SevenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < SevenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (SevenInitManager.Instance.ChessArray[i, j] == clone)
                    ListenObjValue(i, j, arr);
            }
        }
        for (int i = 0; i < arr.Count; i++)
        {
            if (!string.IsNullOrEmpty(arr[i].GetComponentInChildren<TextMesh>().text))
            {
                _value += int.Parse(arr[i].GetComponentInChildren<TextMesh>().text);
                ResetTargetCube(arr[i]);
            }
        }
        return _value;
    }

    /// <summary>
    /// The net test is |x - i| ≤ 1 and |y - j| ≤ 1, excluding the cell itself: the surrounding
    /// square of up to 8 cells, 5 on an edge and 3 in a corner.
    /// </summary>
    private void ListenObjValue(int i, int j, List<GameObject> arr)
    {
        for (int x = 0; x < SevenInitManager.Instance.ChessArray.GetLength(0); x++)
        {
            for (int y = 0; y < SevenInitManager.Instance.ChessArray.GetLength(1); y++)
            {
                if (Mathf.Abs(x - i) <= 1 || Mathf.Abs(y - j) <= 1)
                {
                    if ((Mathf.Abs(x - i) + Mathf.Abs(y - j) <= 2) && Mathf.Abs(x - i) <= 1 && Mathf.Abs(y - j) <= 1)
                        if (i != x || y != j)
                            arr.Add(SevenInitManager.Instance.ChessArray[x, y]);
                }
            }
        }
    }

    /// <summary>
    /// The 0.1 s wait lets the first merge's result show before the pair's cells are compared
    /// again.
    /// </summary>
    IEnumerator MergeTwoChessRoutine(GameObject first, GameObject second)
    {
        yield return new WaitForSeconds(0.1f);
        ExchangeNumberObj(first, second);
    }

    /// <summary>
    /// After a pair drop, the cell with the smaller number is checked first and the other is passed
    /// on as second; with equal numbers, the first argument goes first.
    /// </summary>
    private void ExchangeNumberObj(GameObject first, GameObject second)
    {
        int firstNum = int.Parse(first.GetComponentInChildren<TextMesh>().text);
        int secondNum = int.Parse(second.GetComponentInChildren<TextMesh>().text);

        if (firstNum > secondNum)
        {
            CheckListionerByObj(second, first);
        }
        else
        {
            CheckListionerByObj(first, second);
        }
    }

    /// <summary>
    /// 监听数字方块
    /// </summary>
    /// <param name="first"></param>
    /// <param name="second"></param>
    private void CheckListionerByObj(GameObject first, GameObject second)
    {
        // If the first cell has no group of 3, the check moves straight to the other cell;
        // otherwise the first group merges and the second cell is carried along.
        List<GameObject> _arr = new List<GameObject> { first };
        GetObjCloneList(first, _arr);
        if (_arr.Count < 3)
        {
            RotateNextCube(second);
        }
        else
        {
            GetExchangeCubeList(_arr, second);
        }
    }

    /// <summary>
    /// 执行交换动作
    /// </summary>
    private void GetExchangeCubeList(List<GameObject> _arr, GameObject second)
    {
        // Builds the same distance layers as GetStepCubeList, anchored at _arr[0], then sends each
        // member's copy one layer inward.
        List<GameObject> backList = new List<GameObject>(_arr);
        Dictionary<int, List<GameObject>> _backListDic = new Dictionary<int, List<GameObject>>();
        _backListDic.Clear();
        List<GameObject> _backList = new List<GameObject>();
        _backList.Add(backList[0]);
        _arr[0].GetComponent<Chess>().Step = 0;
        _backListDic.Add(_arr[0].GetComponent<Chess>().Step, _backList);
        backList.RemoveAt(0);
        GetCloneList(backList, _backListDic, 0);
        for (int a = 1; a < _arr.Count; a++)
        {
            Chess _chess = _arr[a].GetComponent<Chess>();
            CheckInExchangeNeighbor(_chess, _arr, _backListDic.Keys.Count, _arr.Count, second);
        }
    }

    /// <summary>
    /// 执行交换动作操作
    /// </summary>
    /// <param name="_chess"></param>
    /// <param name="_arr"></param>
    /// <param name="_step"></param>
    /// <param name="_listCount"></param>
    /// <param name="second"></param>
    private void CheckInExchangeNeighbor(Chess _chess, List<GameObject> _arr, int _step, int _listCount, GameObject second)
    {
        // Same neighbour and layer test as CheckInNeighbor, but it carries the pair's second cell
        // and the group list to the arrival handler.
        for (int i = 0; i < _arr.Count; i++)
        {
            if (!_arr[i].name.Equals(_chess.transform.name))
            {
                if (_chess.NeighborList.IndexOf(_arr[i]) != -1)
                {
                    if (_chess.Step - 1 == _arr[i].GetComponent<Chess>().Step)
                    {
                        ExchangeNewObjAction(_chess.gameObject, _arr[i], _step, _listCount, second, _arr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 交换数字方块位置动作
    /// </summary>
    /// <param name="clickObj"></param>
    /// <param name="targetObj"></param>
    /// <param name="_step"></param>
    /// <param name="_listCount"></param>
    private void ExchangeNewObjAction(GameObject clickObj, GameObject targetObj, int _step, int _listCount, GameObject second, List<GameObject> _arr)
    {
        // The same staggered flight as MergeNewObjAction, without setting a linear ease.
        GameObject clone = CloneObj(clickObj);
        Tween _tween = clone.transform.DOMove(targetObj.transform.position, 0.15f);
        _tween.SetDelay((_step - clickObj.GetComponent<Chess>().Step) * 0.15f);
        _tween.onComplete = delegate
        {
            ExchangeNumberCubeObj(clone, targetObj, _listCount, second, clickObj, _arr);
        };
    }

    private void ExchangeNumberCubeObj(GameObject clone, GameObject targetObj, int _listCount, GameObject second, GameObject clickObj, List<GameObject> _arr)
    {
        // Only the arrival from _arr[1] at the anchor runs the follow-up. _arr[1] is the anchor's
        // first equal neighbour, so it is in layer 1, and the test makes the follow-up run once
        // per group. The score already includes the crazy-time doubling, which is why
        // SetValueByClone gets multiple 1.
        chessPool.Despawn(clone);
        if (targetObj.GetComponent<Chess>().Step == 0 && clickObj == _arr[1])
        {
            int score = int.Parse(targetObj.GetComponentInChildren<TextMesh>().text) * _listCount;
            int multiple = 1;
            if (GameProgress.GetInstance().CrazyTimeElapsed > 0f)
            {
                multiple = 2;
            }
            score = score * multiple;
            SetValueByClone(targetObj, score, 1);
            GameProgress.GetInstance().AddRoundScore(GameProgress.Mode.MergeSeven, SevenUIManager.Instance, score);
            int _num = int.Parse(targetObj.GetComponentInChildren<TextMesh>().text);
            // 1 to 5 rise by one using the atlas sprites, 6 becomes 7 with its own sprite, and a 7
            // keeps its number but still scores.
            if (_num <= 5)
            {
                ResetStep();
                targetObj.GetComponentInChildren<TextMesh>().text = (_num + 1).ToString();
                targetObj.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesManager.FindSpriteByName(chessSprites, int.Parse(targetObj.GetComponentInChildren<TextMesh>().text));
                combo++;
                SevenUIManager.Instance.PlayComboClip(1 + combo);
            }
            else if (_num == 6)
            {
                ResetStep();
                targetObj.GetComponentInChildren<TextMesh>().text = (_num + 1).ToString();
                targetObj.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/BG/y");
                combo++;
                SevenUIManager.Instance.PlayComboClip(1 + combo);
            }
            // The raised cell is compared with the pair's other cell. If it is lower, it is
            // checked first again; if equal and not 7, the other cell goes first; if equal at 7,
            // only the other cell is checked; if the other cell is empty, the raised cell's group
            // is checked. Example: a 2 and 3 pair whose 2 merges into a 3 gives equal 3s, so both
            // go back through ExchangeNumberObj.
            if (!string.IsNullOrEmpty(targetObj.GetComponentInChildren<TextMesh>().text))
            {
                int _targetValue = int.Parse(targetObj.GetComponentInChildren<TextMesh>().text);
                if (!string.IsNullOrEmpty(second.GetComponentInChildren<TextMesh>().text))
                {
                    int _secondValue = int.Parse(second.GetComponentInChildren<TextMesh>().text);
                    if (_targetValue < _secondValue)
                    {
                        StartCoroutine(MergeTwoChessRoutine(targetObj, second));
                    }
                    else if (_targetValue == _secondValue)
                    {
                        if (_targetValue != 7)
                            StartCoroutine(MergeTwoChessRoutine(second, targetObj));
                        else
                        {
                            StartCoroutine(PlaceChessRoutine(second));
                        }
                    }
                }
                else
                {
                    StartCoroutine(PlaceChessRoutine(targetObj));
                }
            }
        }
    }

    private void BackMoveingObj()
    {
        // Slides the drag copy back to its holder in 0.3 s, then swaps their visibility and
        // unlocks input. For a pair, the children's local positions are copied onto the holder so
        // its rotation is kept, and Rotate is shown again.
        GameObject moveObject = GetMoveChild();
        GameObject targetObject = GetNextObject();
        if (targetObject != null && moveObject != null)
        {
            Tween _tween = moveObject.transform.DOMove(targetObject.transform.position, 0.3f);
            _tween.onComplete = delegate
            {
                moveObject.SetActive(false);
                targetObject.SetActive(true);
                GetComponent<BoxCollider2D>().enabled = true;
                GameProgress.GetInstance().IsReady = true;
                if (GameProgress.GetInstance().FreshState == GameProgress.ModeSevenFreashCount.Two)
                {
                    targetObject.transform.GetChild(0).transform.localPosition = moveObject.transform.GetChild(0).transform.localPosition;
                    targetObject.transform.GetChild(1).transform.localPosition = moveObject.transform.GetChild(1).transform.localPosition;
                    SevenInitManager.Instance.Rotate.gameObject.SetActive(true);
                }
            };
            _tween.Play();
        }
    }

    private GameObject GetNextObject()
    {
        // Returns the holder that matches the current FreshState, or null for other states.
        switch (GameProgress.GetInstance().FreshState)
        {
            case GameProgress.ModeSevenFreashCount.One:
                return NewChessArr[0];
            case GameProgress.ModeSevenFreashCount.Two:
                return NewChessArr[1];
            default:
                return null;
        }
    }

    private void ResetSevenMode()
    {
        // Fired through merge_timing after a 7-clear. It hides the effect, unlocks input, ends the
        // combo and draws a new piece unless a scan chain is running, then resets the timer.
        ClearPrefab.SetActive(false);
        GetComponent<BoxCollider2D>().enabled = true;
        GameProgress.GetInstance().IsReady = true;
        combo = 0;
        if (canCheckCubeList)
            SevenInitManager.Instance.DrawNewChess(GetMaxValue());

        TextFontScaler.UpdateButtonInteractable("ModeSevenSccior", SevenUIManager.Instance.ScciorBtn, SevenInitManager.Instance.ChessArray);
        TextFontScaler.UpdateButtonInteractable("ModeSevenFreash", SevenUIManager.Instance.FreashBtn, SevenInitManager.Instance.ChessArray);
        merge_timing.ResetTiming();
    }

    private void RotateAction()
    {
        // The state is set to On before the tweens start, so drags and drops wait until the
        // rotation finishes.
        rotateState = Toggle.On;
        RotateCube(NewChessArr[1].transform.GetChild(0).gameObject);
        RotateCube(NewChessArr[1].transform.GetChild(1).gameObject);
    }

    private void RotateCube(GameObject moveObject)
    {
        // A child is rotated only if its local position matches one of the four slots; Unity's
        // Vector3 equality allows tiny float differences.
        for (int i = 0; i < rotatePosArr.Length; i++)
        {
            if (moveObject.transform.localPosition == rotatePosArr[i])
            {
                RotateObjAni(moveObject, i);
                break;
            }
        }
    }

    private void RotateObjAni(GameObject _object, int i)
    {
        // The child shrinks in 0.15 s, jumps to the next slot (slot 3 wraps to 0) and grows back
        // to 0.8. Each of the two children's tweens unlocks input when it finishes, and the state
        // check leaves Off as it is on the second completion.
        Tween tween = _object.transform.DOScale(Vector3.zero, 0.15f);
        tween.onComplete = delegate
        {
            if (i == rotatePosArr.Length - 1)
                _object.transform.localPosition = rotatePosArr[0];
            else
                _object.transform.localPosition = rotatePosArr[i + 1];

            Tween scaleTween = _object.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.15f);
            scaleTween.onComplete = delegate
            {
                if (rotateState != Toggle.Off)
                {
                    rotateState = Toggle.Off;
                }
                GameProgress.GetInstance().IsReady = true;
                GetComponent<BoxCollider2D>().enabled = true;
            };
        };
    }

    /// <summary>
    /// 执行检查数字方块数值工作
    /// </summary>
    private void ClearListen()
    {
        // Syncs each Chess with its text: a number up to 6 sets RealNum and the same SpriteNumber,
        // a higher number such as 7 sets RealNum 7 with SpriteNumber 0, and an empty cell sets
        // both to 0. It runs before the board is saved.
        for (int i = 0; i < SevenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < SevenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (!string.IsNullOrEmpty(SevenInitManager.Instance.ChessArray[i, j].GetComponentInChildren<TextMesh>().text))
                {
                    SevenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum = int.Parse(SevenInitManager.Instance.ChessArray[i, j].GetComponentInChildren<TextMesh>().text);
                    if (SevenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum <= 6)
                    {
                        SevenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().SpriteNumber = SevenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum;
                    }
                    else
                    {
                        SevenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().SpriteNumber = 0;
                    }
                }
                else
                {
                    if (SevenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum != 0)
                    {
                        SevenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().RealNum = 0;
                        SevenInitManager.Instance.ChessArray[i, j].GetComponent<Chess>().SpriteNumber = 0;
                    }
                }
            }
        }
    }

    private int GetMaxValue()
    {
        // Returns the highest number on the board, or -1 when every cell is empty; only RotateAni
        // raises the result to at least 2 before using it.
        int _value = -1;
        for (int i = 0; i < SevenInitManager.Instance.ChessArray.GetLength(0); i++)
        {
            for (int j = 0; j < SevenInitManager.Instance.ChessArray.GetLength(1); j++)
            {
                if (!string.IsNullOrEmpty(SevenInitManager.Instance.ChessArray[i, j].GetComponentInChildren<TextMesh>().text) && int.Parse(SevenInitManager.Instance.ChessArray[i, j].GetComponentInChildren<TextMesh>().text) > _value)
                {
                    _value = int.Parse(SevenInitManager.Instance.ChessArray[i, j].GetComponentInChildren<TextMesh>().text);
                }
            }
        }
        return _value;
    }

    public void ToMenuRotateAni()
    {
        // Three pieces shrink; rotateCount makes only the third completion draw the new piece, and
        // all three grow back.
        rotateCount = 3;
        RotateAni(NewChessArr[0].transform.GetChild(0).gameObject);
        RotateAni(NewChessArr[1].transform.GetChild(0).gameObject);
        RotateAni(NewChessArr[1].transform.GetChild(1).gameObject);
    }

    /// <summary>
    /// Reward of the "RewardNewBlock" video: a new waiting block is dealt, as a refresh does,
    /// without using a refresh.
    /// </summary>
    public void OpenNewBlock()
    {
        // Runs the same shrink-and-redraw as ToMenuRotateAni.
        ToMenuRotateAni();
    }

    private void RotateAni(GameObject _object)
    {
        Tween tween = _object.transform.DOScale(Vector3.zero, 0.15f);
        tween.onComplete = delegate
        {
            rotateCount--;
            if (rotateCount == 0)
            {
                int _value = GetMaxValue();
                // An empty board (-1) or a highest number of 1 is raised to 2 before DrawNewChess
                // is called.
                if (_value < 2) _value = 2;
                SevenInitManager.Instance.DrawNewChess(_value);
            }
            _object.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.15f);
        };
    }

    /// <summary>
    /// Two-state flag for rotateState; Off has value 0, so a new rotateState starts Off.
    /// </summary>
    private enum Toggle
    {
        Off = 0,
        On = 1,
    }
}
