/*
 * Game clock: while not paused it raises OnTick every durationBetweenTicks seconds, and
 * OnEachFrame every frame with the progress toward the next tick. Its static pause and lose flags
 * are read and set by the other classes, and a game over pauses it.
 */
using System;
using UnityEngine;

namespace Com.BriroRex.Rush
{
    public class Ticker : MonoBehaviour
    {
        public static event Action OnTick;
        public static event Action<float> OnEachFrame;

        private float elapsedTime;

        [SerializeField] private float durationBetweenTicks = 1f;
        [SerializeField, Range(0, 1)] private float ratio;

        [SerializeField] private static bool onPause = true;
        private static bool playerLose;

        // Properties
        public static bool OnPause 
        {
            get => onPause;
            set => onPause = value;
        }
        public static bool PlayerLose
        {
            get => playerLose;
            set => playerLose = value;
        }

        private void Awake()
        {
            Cube.OnGameOver += Cube_OnGameOver;
        }

        private void Cube_OnGameOver()
        {
            onPause = true;
        }

        protected void Update()
        {
            if (!onPause) GameLoop();
        }

        private void GameLoop()
        {
            elapsedTime += Time.deltaTime;
            // With 1 second between ticks and frames of 0.4 s, the ratio runs 0.4, 0.8, 1.2; the
            // third frame ticks and resets, and still passes 1.2 to OnEachFrame.
            ratio = elapsedTime / durationBetweenTicks;

            if (ratio >= 1)
            {
                OnTick?.Invoke();
                elapsedTime = 0;
            }

            OnEachFrame?.Invoke(ratio);
        }

        private void OnDestroy()
        {
            Cube.OnGameOver -= Cube_OnGameOver;

            // Setting the events to null drops every subscriber, not only this object's.
            OnTick = null;
            OnEachFrame = null;
        }
    }
}
