/*
 * On enable, the object is tweened three world units up over two seconds. It is then put back at
 * the position saved at enable and deactivated, so each later activation replays the same rise.
 */
using UnityEngine;
using DG.Tweening;


namespace CalbeTor
{
    public class PoptipMove : MonoBehaviour
    {
        private Vector3 backupPos;

        private void OnEnable()
        {
            backupPos = gameObject.transform.position;

            float endY = gameObject.transform.position.y + 3;
            transform.DOMove(new Vector3(transform.position.x, endY, transform.position.z), 2.0f).SetEase(Ease.InSine)
                .onComplete = () => { OnMoveComplete(); };
        }

        private void OnMoveComplete()
        {
            gameObject.transform.position = backupPos;
            gameObject.SetActive(false);
        }
    }
}
