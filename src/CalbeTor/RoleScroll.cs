/*
 * Runs a horizontal carousel of role panels from pointer input, with a RectMove doing the
 * fixed-point offset math. Each drag event shifts the offset by the pointer's horizontal delta and
 * lays the panels out again. While no pointer is pressed, Update eases toward the page chosen at
 * release. With loop set, panels leaving one side are moved to the other so the strip wraps, and a
 * button follows the panel nearest its starting offset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace CalbeTor
{
    public class RoleScroll : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        RectMove move;
        public GameObject cancleButton;
        public GameObject[] roles;
        public bool loop;

        Vector3 cancleButtonPosOffset;
        [SerializeField] Vector2 startPoint;
        [SerializeField] Vector2 endPoint;
        Vector2 mouseDownPos;
        private bool _pressed;

        int roleWidth = Screen.width * 1024 / 640;
        int roleHeight = Screen.width * 1024 / 640;

        // 暂未使用
        string[] roleLinkID = {"1184799435", "1218155894", "543442146", "901742238", "436310102"};


        /// <summary>
        /// Finds the role whose x plus the button's starting x is nearest zero, with the first
        /// winning ties, and moves the button there with its starting y and z; roles must not be
        /// empty.
        /// </summary>
        private void SetCancleButtonPosition()
        {
            float minDistanceX = Mathf.Abs(roles[0].transform.localPosition.x + cancleButtonPosOffset.x);
            int minDistanceIndex = 0;

            for (int i = 0; i < roles.Length; i++)
            {
                Vector3 pos = roles[i].transform.localPosition;
                float distanceX = Mathf.Abs(pos.x + cancleButtonPosOffset.x);
                if (minDistanceX > distanceX)
                {
                    minDistanceX = distanceX;
                    minDistanceIndex = i;
                }
            }

            minDistanceX = roles[minDistanceIndex].transform.localPosition.x + cancleButtonPosOffset.x;
            cancleButton.transform.localPosition = new Vector3(minDistanceX, cancleButtonPosOffset.y, cancleButtonPosOffset.z);
        }

        private void SetRolesPosition()
        {
            // Role i lands at the integer offset plus i steps, e.g. 0, 1220 and 2440 for offset 0
            // and step 1220.
            int x = move.x >> 16;
            for (int i = 0; i < roles.Length; i++)
            {
                Vector3 pos = roles[i].transform.localPosition;
                pos.x = x;
                roles[i].transform.localPosition = pos;
                x = x + move.x_step;
            }

            if (loop)
            {
                x = move.x >> 16;
                // 页左通项
                if (x >= 0)
                {
                    // With the strip dragged right, this walks back from the last role. Each role
                    // past half a screen plus half a step on the right moves one step left of its
                    // right neighbour, and the last role wraps to sit before role 0.
                    for (int i = roles.Length - 1; i >= 0; i--)
                    {
                        if (roles[i].transform.localPosition.x > (Screen.width + move.x_step) / 2)
                        {
                            Vector3 pos;
                            if (i == roles.Length - 1)
                                pos = roles[0].transform.localPosition;
                            else
                                pos = roles[i + 1].transform.localPosition;
                            pos.x = pos.x - move.x_step;
                            roles[i].transform.localPosition = pos;
                        }
                    }

                    Vector3 pos_0 = roles[0].transform.localPosition;
                    // Once the offset reaches the last page with role 0 at or left of center, the
                    // offset is rebased to role 0's x in fixed point and the aim is set to 0.
                    if (x >= (roles.Length - 1) * move.x_step && pos_0.x <= 0f)
                    {
                        move.x = (int) (pos_0.x * 65536);
                        move.x_aim = 0;
                    }
                }
                // 页右过项
                else if (x < 0 && x > -Screen.width / 2)
                {
                    // For a small negative offset, only the last role moves, to one step left of
                    // role 0.
                    Vector3 pos_max = roles[0].transform.localPosition;
                    pos_max.x = pos_max.x - move.x_step;
                    roles[roles.Length - 1].transform.localPosition = pos_max;
                }
                // 页右通项
                else if (x < -(Screen.width + move.x_step) / 2)
                {
                    // Far enough left, each role past the left bound moves one step right of its
                    // left neighbour, and role 0 wraps to sit after the last role. Offsets between
                    // this bound and half a screen keep the plain layout.
                    for (int i = 0; i < roles.Length; i++)
                    {
                        if (roles[i].transform.localPosition.x < -(Screen.width + move.x_step) / 2)
                        {
                            Vector3 pos;
                            if (i == 0)
                                pos = roles[roles.Length - 1].transform.localPosition;
                            else
                                pos = roles[i - 1].transform.localPosition;
                            pos.x = pos.x + move.x_step;
                            roles[i].transform.localPosition = pos;
                        }
                    }

                    Vector3 pos_0 = roles[0].transform.localPosition;
                    // Mirrors the rebase above for the leftward direction.
                    if (x < -(roles.Length - 1) * move.x_step && pos_0.x >= 0f)
                    {
                        move.x = (int) (pos_0.x * 65536);
                        move.x_aim = 0;
                    }
                }
            }
            
            SetCancleButtonPosition();
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            _pressed = true;
            // Starting from pressPosition makes the first delta include the movement made before
            // the drag was recognized.
            startPoint = eventData.pressPosition;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _pressed = true;
            endPoint = eventData.position;
            // Moving right gives a negative value, which XMoveMove subtracts, so the strip follows
            // the pointer; keeping endPoint limits each event to its own delta.
            int value = (int) (startPoint.x - endPoint.x);
            move.XMoveMove(value);
            SetRolesPosition();

            startPoint = endPoint;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _pressed = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _pressed = true;
            mouseDownPos = eventData.position;
        }

        private int SelectedRoleIndex()
        {
            for (int i = 0; i < roles.Length; i++)
            {
                if (Mathf.Abs(roles[i].transform.localPosition.x) < 10f)
                {
                    return i;
                }
            }

            return 0;
        }

        // 拖拽结束后进行复位
        public void OnPointerUp(PointerEventData eventData)
        {
            _pressed = false;
            // Only the target is chosen here; Update does the easing once _pressed is false.
            move.XMoveUp();
        }

        private void Awake()
        {
            // These values replace the screen-based initializers, so the step is 1220 units on
            // every screen.
            int size = 1220;
            roleWidth = size;
            roleHeight = size;

            move = new RectMove();

            Vector3 pos = cancleButton.transform.localPosition;
            cancleButtonPosOffset = new Vector3(pos.x, pos.y, pos.z);
        }

        private void Start()
        {
            for (int i = 0; i < roles.Length; i++)
            {
                RectTransform roleRect = roles[i].GetComponent<RectTransform>();
                // Each role and its first child are sized to 90% of that, 1098 units, so every
                // role needs a child at index 0.
                roleRect.sizeDelta = new Vector2(roleWidth * 0.9f, roleHeight * 0.9f);
                RectTransform childRect = roles[i].transform.GetChild(0).gameObject.GetComponent<RectTransform>();
                childRect.sizeDelta = new Vector2(roleWidth * 0.9f, roleHeight * 0.9f);
            }

            move.x = 0;
            move.x_aim = 0;
            // XMoveSet starts x half a step early, but XMoveInto jumps it to the aim, so role 0
            // starts at 0 without easing.
            move.XMoveSet(0, roles.Length, roleHeight, loop);
            move.XMoveInto();
            SetRolesPosition();
        }

        private void Update()
        {
            if (!_pressed)
            {
                move.XMoveUpdate();
                SetRolesPosition();
            }
        }
    }
}
