using System.Collections;
using UnityEngine;

namespace DalneLio
{
    /// <summary>
    /// Runs coroutines for classes that are not MonoBehaviours, on an object made on first use
    /// that survives scene changes.
    /// </summary>
    public class CoroutineUtil : MonoBehaviour
    {
        private static CoroutineUtil instance;

        public static CoroutineUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("CoroutineUtil");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<CoroutineUtil>();
                }
                return instance;
            }
        }

        public static Coroutine StartMonoCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        /// <summary>
        /// Waits in real time, so it also runs out while the game is paused through Time.timeScale.
        /// </summary>
        public static IEnumerator WaitForRealSeconds(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (Time.realtimeSinceStartup < end)
            {
                yield return null;
            }
        }
    }
}
