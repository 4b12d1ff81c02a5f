using System;
using System.Collections;
using UnityEngine;

namespace DalneLio
{
    /// <summary>
    /// Counts time from its creation, in section time (Time.deltaTime) or, with RealTime, in real
    /// time. CountEvent fires with the elapsed seconds at 0 and after every whole count unit (a
    /// second by default). Made with a length, it counts down: CurrentSeconds is then the time
    /// left, and EndEvent fires when it runs out.
    /// </summary>
    public class GameTimer
    {
        public enum TimeUnit
        {
            Second,
            Minute,
            Hour
        }

        private readonly float totalSeconds;
        private readonly float countInterval;
        private float elapsedSeconds;
        private bool disposed;

        public event Action<float> CountEvent;
        public event Action EndEvent;

        public bool RealTime { get; set; }

        public float CurrentSeconds
        {
            get { return totalSeconds > 0 ? Mathf.Max(0, totalSeconds - elapsedSeconds) : elapsedSeconds; }
        }

        public GameTimer() : this(0, TimeUnit.Second, TimeUnit.Second, TimeUnit.Second)
        {
        }

        /// <summary>
        /// displayUnit, the largest unit a shown time uses, does not change the counting.
        /// </summary>
        public GameTimer(float time, TimeUnit timeUnit, TimeUnit countUnit, TimeUnit displayUnit)
        {
            totalSeconds = time * ToSeconds(timeUnit);
            countInterval = ToSeconds(countUnit);
            CoroutineUtil.StartMonoCoroutine(Run());
        }

        public void Dispose()
        {
            disposed = true;
            CountEvent = null;
            EndEvent = null;
        }

        private IEnumerator Run()
        {
            // The creator subscribes after the constructor returns, so counting starts next frame.
            yield return null;
            float nextCount = 0;
            while (!disposed)
            {
                while (!disposed && elapsedSeconds >= nextCount)
                {
                    if (CountEvent != null)
                    {
                        CountEvent(nextCount);
                    }
                    nextCount += countInterval;
                }
                if (!disposed && totalSeconds > 0 && elapsedSeconds >= totalSeconds)
                {
                    disposed = true;
                    if (EndEvent != null)
                    {
                        EndEvent();
                    }
                    yield break;
                }
                yield return null;
                elapsedSeconds += RealTime ? Time.unscaledDeltaTime : Time.deltaTime;
            }
        }

        private static float ToSeconds(TimeUnit unit)
        {
            switch (unit)
            {
                case TimeUnit.Minute:
                    return 60f;
                case TimeUnit.Hour:
                    return 3600f;
                default:
                    return 1f;
            }
        }
    }
}
