namespace DalneLio.Magnetism
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// BaseScene管理器.
    /// </summary>

    public class GameSceneManager : BaseSceneManager<GameScene>
    {
        /// <summary>
        /// 单例.
        /// </summary>
        private static GameSceneManager instance;

        // 相关的Root节点.
        /// <summary>
        /// The menu root.
        /// </summary>
        private GameObject menuRoot, windowRoot, nativeRoot;

        // captureFinishLisenter 设置的 标志量,OnFadeOut会等到这个量为true就返回.
        private bool captureFinished = false;

        // OnCapture 截屏结束的时候设置这个变量, Caputre的过程也有延时,这个值用来控制这中延时, 加入Caputre过程消耗了FadeOutTime的时间, 晚进来的画面切换不需要再去等待.
        private float fadeInWaitTime = 0;
        private float fadeOutStopWatch0 = 0;
        private float fadeOutStopWatch1 = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameSceneManager"/> class.
        /// </summary>
        private GameSceneManager() : base(GameScene.Logo, GameScene.Transation)
        {
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static GameSceneManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameSceneManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// 初始化Root节点.
        /// </summary>
        public void InitRoot()
        {
            menuRoot = GameObject.Find("DefaultCanvas");
            windowRoot = GameObject.Find("WindowCanvas");
            nativeRoot = GameObject.Find("NativeRoot");
        }

        /// <summary>
        /// 场景淡出操作.
        /// </summary>
        /// <returns>The scene.</returns>
        /// <param name="targetScene">目标场景.</param>
        /// <param name="showFadeOut">是否显示淡出效果.</param>
        protected override IEnumerator FadeOutScene(GameScene targetScene, bool showFadeOut)
        {
            // GameScene.Translation, 不走这段逻辑.
            if (targetScene == GameScene.Transation)
            {
                yield break;
            }

            captureFinished = false;

            // 注册Capture Finish的回调方法.
            SignalManager.CaptureFinishSignal.AddListener(OnCaptureFinish);

            // 记录开始Fadeout的时间.
            fadeOutStopWatch0 = Time.time;

            // 执行Caputre画面.
            BlackMaskView.Instance.FadeOut();

            // 等待Caputre结束.
            while (!captureFinished)
            {
                yield return null;
            }
        }

        private void OnCaptureFinish()
        {
            // 移除监听.
            SignalManager.CaptureFinishSignal.RemoveListener(OnCaptureFinish);

            // 记录Fadeout结束时间.
            fadeOutStopWatch1 = Time.time;

            // 记录实际需要等待的时长.
            fadeInWaitTime = FadeOutTime + fadeOutStopWatch0 - fadeOutStopWatch1;

            // 截屏结束.
            captureFinished = true;
        }

        /// <summary>
        /// 场景淡入操作.
        /// </summary>
        /// <returns>The scene.</returns>
        /// <param name="previousScene">前置场景.</param>
        /// <param name="showFadeIn">是否显示淡入效果.</param>
        protected override IEnumerator FadeInScene(GameScene previousScene, bool showFadeIn)
        {
            // 计算等待时长.
            if (fadeInWaitTime > 0)
            {
                yield return new WaitForSeconds(fadeInWaitTime);
            }

            // 等待0.5秒.
            yield return new WaitForSeconds(0.5f);

            // 总时间已经到0.5秒后.
            while (!IsLoadSceneFinish)
            {
                yield return null;
            }

            LoadingWait.Instance.CompleteLoading(null);

            BlackMaskView.Instance.FadeIn();

            yield return new WaitForSeconds(FadeInTime);
        }

        /// <summary>
        /// Loads the next scene.
        /// </summary>
        /// <returns>The next scene.</returns>
        /// <param name="targetScene">目标场景.</param>
        /// <param name="showTransation">是否读取刷屏画面.</param>
        /// <param name="isRestart">Is restart.</param>
        protected override IEnumerator LoadNextScene(GameScene targetScene, bool showTransation, bool isRestart = false)
        {
            // 清理当前场景中的UI, 为载入的场景中的UI腾出空间.
            menuRoot.RemoveAllChildren();
            windowRoot.RemoveAllChildren();
            if (!isRestart)
            {
                nativeRoot.RemoveAllChildren();
            }

            yield return null;
        }
    }
}
