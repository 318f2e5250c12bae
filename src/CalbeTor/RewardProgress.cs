/*
 * Flies the object from where it was enabled to targetPosition, then destroys it. OnEnable zeroes
 * z, and Start runs OnPopComplete once to tween over a random 0.5 to 0.75 seconds with an in-out
 * quart ease. targetPosition must be set before Start runs.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;
namespace CalbeTor
{
    public class RewardProgress : MonoBehaviour
    {
        public Vector3 targetPosition;

        void OnEnable()
        {
            var pos = transform.position;
            transform.position = new Vector3((pos.x), (pos.y), 0);
        }

        void Start()
        {
            OnPopComplete();
        }

        public void OnPopComplete()
        {
            Debug.LogFormat("pos {0},target {1}",transform.position,targetPosition);
            transform.DOMove(targetPosition, Random.Range(0.5f, 0.75f)).SetEase(Ease.InOutQuart).onComplete = () =>
            {
                OnMoveComplete();
            };
        }

        public void OnMoveComplete()
        {
            Destroy(gameObject);
        }
    }
}
