/*
 * Holds a protected paused flag for subclasses; OnPauseGame sets it and OnResumeGame clears it.
 */
using UnityEngine;

namespace CalbeTor
{
    public class PauseBehaviour : MonoBehaviour
    {
        protected bool paused;

        void OnPauseGame() { paused = true; }

        void OnResumeGame() { paused = false; }
    }
}
