/*
 * Runs the endless battle from its UI view: Start tells EndlessBattleController the scene is in,
 * each physics step advances the controller and rewrites the score label, and the pause button
 * stops the controller and opens the pause window.
 */
namespace DalneLio.Magnetism.Battle
{
    using UnityEngine;
    using UnityEngine.UI;

    public class EndlessUIView : MonoBehaviour
    {
        public float HieghtTime;
        public Text Score;
        bool IsPlay;
        
        void Start()
        {
            EndlessBattleController.Instance.OnInScene();
        }

        public void OnClickPause()
        {
            EndlessBattleController.Instance.IsPause = true;
            EndlessBattleController.Instance.StopAllObstacle();
            DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/Pause/PauseWindow"), null, DisplayUtil.WINDOW_OPEN_TIME);
        }

        public void FixedUpdate()
        {
            EndlessBattleController.Instance.Update();
            // "N0" adds group separators in the current culture, so 12345 reads as 12,345, and the
            // unit after it depends on whether the language is Chinese.
            Score.text = string.Format("{0} {1}"
                , EndlessBattleController.Instance.Score.ToString("N0")
                , LanguageHandler.IsCurrentChinese() ? "米" : "m");
        }
    }
}
