/*
 * On enable, DOTween fades the attached UI Text to fully transparent over one second with a
 * sine-in ease. On disable, alpha goes back to 1 with the same RGB, so each enable starts visible.
 */
using UnityEngine;
using DG.Tweening;

namespace CalbeTor
{
    public class PoptipAlfa : MonoBehaviour
    {
        void OnEnable()
        {
            Color color = gameObject.GetComponent<UnityEngine.UI.Text>().color;
            transform.GetComponent<UnityEngine.UI.Text>().DOColor(new Color(color.r, color.g, color.b, 0), 1f).SetEase(Ease.InSine);
        }

        void OnDisable()
        {
            Color color = gameObject.GetComponent<UnityEngine.UI.Text>().color;
            gameObject.GetComponent<UnityEngine.UI.Text>().color = new Color(color.r, color.g, color.b, 1);
        }
    }
}
