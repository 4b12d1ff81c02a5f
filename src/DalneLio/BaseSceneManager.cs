using System;
using System.Collections;
using UnityEngine;

namespace DalneLio
{
    /// <summary>
    /// Drives scene changes. A change raises SceneTransingEvent, runs FadeOutScene and
    /// LoadNextScene, makes the target current with IsLoadSceneFinish cleared, raises
    /// SceneChangedEvent (whose handlers load the scene and set IsLoadSceneFinish), runs
    /// FadeInScene and raises SceneTransedEvent. A restart keeps the loaded scene: it raises
    /// RestartSceneLoadEvent instead of SceneChangedEvent and leaves IsLoadSceneFinish as it is.
    /// It is not a MonoBehaviour, so the steps run through CoroutineUtil.
    /// </summary>
    public abstract class BaseSceneManager<T>
    {
        private bool isTransing;

        /// <summary>
        /// transationScene names the in-between scene; changes here go straight to their target,
        /// so it is not entered.
        /// </summary>
        protected BaseSceneManager(T firstScene, T transationScene)
        {
            CurrentScene = firstScene;
            FadeOutTime = 0.5f;
            FadeInTime = 0.5f;
        }

        public event Action<T> SceneTransingEvent;
        public event Action<T> SceneChangedEvent;
        public event Action<T> SceneTransedEvent;
        public event Action RestartSceneLoadEvent;

        public T CurrentScene { get; private set; }

        public bool IsLoadSceneFinish { get; set; }

        public float FadeOutTime { get; protected set; }

        public float FadeInTime { get; protected set; }

        /// <summary>
        /// False while a change is running.
        /// </summary>
        public bool CanRestart
        {
            get { return !isTransing; }
        }

        public void ChangeScene(T targetScene)
        {
            ChangeScene(targetScene, null);
        }

        public void ChangeScene(T targetScene, Action callback, bool showFadeOut = true, bool showTransation = true, bool showFadeIn = true)
        {
            CoroutineUtil.StartMonoCoroutine(CoChangeScene(targetScene, callback, showFadeOut, showTransation, showFadeIn, false));
        }

        /// <summary>
        /// Reloads the scene while LoadNextScene keeps what a restart reuses. A restart may come
        /// from the pause window, so time runs again first (the fades wait in game time).
        /// </summary>
        public void RestartBattleScene(T battleScene)
        {
            Time.timeScale = 1f;
            CoroutineUtil.StartMonoCoroutine(CoChangeScene(battleScene, null, true, false, true, true));
        }

        protected abstract IEnumerator FadeOutScene(T targetScene, bool showFadeOut);

        protected abstract IEnumerator FadeInScene(T previousScene, bool showFadeIn);

        protected abstract IEnumerator LoadNextScene(T targetScene, bool showTransation, bool isRestart = false);

        private IEnumerator CoChangeScene(T targetScene, Action callback, bool showFadeOut, bool showTransation, bool showFadeIn, bool isRestart)
        {
            isTransing = true;
            Raise(SceneTransingEvent, targetScene);
            yield return FadeOutScene(targetScene, showFadeOut);
            yield return LoadNextScene(targetScene, showTransation, isRestart);

            T previousScene = CurrentScene;
            CurrentScene = targetScene;
            if (isRestart)
            {
                if (RestartSceneLoadEvent != null)
                {
                    RestartSceneLoadEvent();
                }
            }
            else
            {
                IsLoadSceneFinish = false;
                Raise(SceneChangedEvent, targetScene);
            }

            yield return FadeInScene(previousScene, showFadeIn);
            isTransing = false;
            Raise(SceneTransedEvent, targetScene);
            if (callback != null)
            {
                callback();
            }
        }

        private static void Raise(Action<T> handlers, T scene)
        {
            if (handlers != null)
            {
                handlers(scene);
            }
        }
    }
}
