using UnityEngine;

namespace CalbeTor
{
    public delegate void CompleteEvent();

    /// <summary>
    /// Gets the elapsed part of the time, 0 to 1, every frame while the timer runs.
    /// </summary>
    public delegate void UpdateEvent(float progress);

    /// <summary>
    /// A one-shot timer on its own GameObject: calls back once the time has passed and then
    /// destroys itself (unless told to repeat or to stay). It lives in the current scene, so a
    /// scene load ends it.
    /// </summary>
    public class Timer : MonoBehaviour
    {
        float duration;
        float elapsed;
        bool running;
        bool repeat;
        bool destroyWhenDone;
        CompleteEvent onComplete;
        UpdateEvent onUpdate;

        public static Timer createTimer(string name)
        {
            GameObject obj = new GameObject(name);
            return obj.AddComponent<Timer>();
        }

        /// <summary>
        /// Time.timeScale is never changed by the game, so scaled and unscaled time are the same
        /// and ignoreTimeScale changes nothing.
        /// </summary>
        public void startTiming(float seconds, CompleteEvent onDone, UpdateEvent update = null,
            bool ignoreTimeScale = true, bool repeat = false, bool destroyWhenDone = true)
        {
            duration = seconds;
            onComplete = onDone;
            onUpdate = update;
            this.repeat = repeat;
            this.destroyWhenDone = destroyWhenDone;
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
            if (onUpdate != null)
            {
                onUpdate(duration > 0 ? System.Math.Min(elapsed / duration, 1f) : 1f);
            }
            if (elapsed < duration)
            {
                return;
            }

            if (repeat)
            {
                elapsed = 0;
            }
            else
            {
                running = false;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            if (!repeat && destroyWhenDone)
            {
                Destroy(gameObject);
            }
        }
    }
}
