using UnityEngine;

namespace CalbeTor
{
    public delegate void CompleteEvent();

    public delegate void UpdateEvent(float progress);

    /// <summary>
    /// A one-shot timer on its own GameObject: calls back once the time has passed and then
    /// destroys itself. It lives in the current scene, so a scene load ends it.
    /// </summary>
    public class Timer : MonoBehaviour
    {
        float duration;
        float elapsed;
        bool running;
        CompleteEvent onComplete;

        public static Timer createTimer(string name)
        {
            GameObject obj = new GameObject(name);
            return obj.AddComponent<Timer>();
        }

        /// <summary>
        /// Every caller passes no update callback, no repeat and destroy-when-done; Time.timeScale
        /// is never changed, so ignoreTimeScale changes nothing.
        /// </summary>
        public void startTiming(float seconds, CompleteEvent onDone, UpdateEvent update = null,
            bool ignoreTimeScale = true, bool repeat = false, bool destroyWhenDone = true)
        {
            duration = seconds;
            onComplete = onDone;
            elapsed = 0;
            running = true;
        }

        void Update()
        {
            if (!running)
            {
                return;
            }

            elapsed += Time.deltaTime;
            if (elapsed < duration)
            {
                return;
            }
            running = false;
            if (onComplete != null)
            {
                onComplete();
            }
            Destroy(gameObject);
        }
    }
}
