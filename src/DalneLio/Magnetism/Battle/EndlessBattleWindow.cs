/*
 * Shows the endless-mode result. On each Update the distance counts up from zero to the final
 * score, alongside a percentage of players beaten and a background fade. At 2.8 seconds the
 * buttons unlock and the score is checked against the high score stored in PlayerPrefs. Back
 * leaves for the menu after half a second; reset closes the window and restarts the endless scene.
 */
using UnityEngine;
using DG.Tweening;
using DalneLio.Magnetism.Battle;
using UnityEngine.UI;
using I2.Loc;
using System.Collections;

namespace DalneLio.Magnetism.Battle
{
    public class EndlessBattleWindow : MonoBehaviour
    {
        public const string HighScoreKey = "HighScore";

        public Text ScoreText;

        public Text TitleText;

        public Image BGImage;

        public GameObject NewRecord;

        /// <summary>
        /// Set only once the count-up ends. Together with _canClick it gates both buttons, and the
        /// count-up stops updating once it is set.
        /// </summary>
        private bool IsAnimationFinished;

        private bool _canClick;

        private int ScoreValue;

        private float TitleValue;

        /// <summary>
        /// Seconds since the window appeared, summed from Time.deltaTime. It drives both the
        /// count-up and the 2.8 second unlock.
        /// </summary>
        private float time;

        private Tweener _tween;

        private int _highScore;

        private int _nowScore;


        void Start()
        {
            AudioManager.Instance.PlayWinSound();
        }

        public void BackHome()
        {
            if (IsAnimationFinished && _canClick)
            {
                // Cleared before the delayed scene change so that repeated presses during the
                // delay are ignored.
                _canClick = false;
                EndlessBattleController.Instance.OnOutScene();

                StartCoroutine(CoChangeScene());
            }
        }

        IEnumerator CoChangeScene()
        {
            // WaitForSeconds uses scaled time, so this delay depends on timeScale.
            yield return new WaitForSeconds(0.5f);
            GameSceneManager.Instance.ChangeScene(GameScene.Menu, null, true, true, true);
        }


        public void OnResetClick()
        {
            if (IsAnimationFinished && _canClick)
            {
                _canClick = false;
                if (_tween != null)
                {
                    _tween.Kill();
                }
                // Any running fade is killed first so the clear fade is not fought by an older
                // tween.
                _tween = BGImage.DOColor(new Color(0, 0, 0, 0), 0.3f);

                DisplayUtil.CloseWindow(gameObject,
                        () =>
                        {
                            Time.timeScale = 1f;
                        });

                EndlessBattleController.Instance.OnResetScene();
            }
        }

        private void ShowScoreMarquee()
        {
            //显示移动的数字
            time += Time.deltaTime;

            // Lerp clamps its factor, so the count runs between 0.75 and 2.25 seconds: at time 1.5
            // the factor is 1.5 / 1.5 - 0.5 = 0.5, which shows half the score.
            if (time >= 0.5f && !IsAnimationFinished)
            {
                ScoreValue = (int)Mathf.Lerp(0, EndlessBattleController.Instance.Score, time / 1.5f - 0.5f);

                if (ScoreValue < EndlessProperty.scoreMinThreshold)
                {
                    TitleValue = 0;
                }
                else
                {
                    // Scores from 100 upward map linearly onto 0 to 99 percent, and 5100 or more
                    // reaches the 0.99 cap. For example, 2600 gives 2500 / 5000 = 0.5, so 0.495,
                    // shown by "P0" as about 50 percent.
                    TitleValue = Mathf.Lerp(0, 0.99f, (ScoreValue - EndlessProperty.scoreMinThreshold) / EndlessProperty.scoreMaxThreshold);//最高 达到 5100 的分数会超过99%以上
                }

                string p0 = TitleValue.ToString("P0");
                var _scoreRate = string.Format("{0}{1}{2}", LocalizationManager.GetCurrentLanguageOfText("您击败了\n", "You have defeat\n", "あなたは\n", "당신은 격파했다\n", "擊敗了\n"),
                                                                  p0,
                                                                  LocalizationManager.GetCurrentLanguageOfText("的人", "other players", "の人を破った", "의 사람", "的人"));

                TitleText.text = _scoreRate;

                var scoreText = string.Format("{0} <color=#802300><size=55>{1}</size></color>", ScoreValue.ToString("N0"), LanguageHandler.IsCurrentChinese() ? "米" : "m");

                ScoreText.text = scoreText;

                // Each counting frame assigns a new background fade tween to _tween, which
                // OnDisable and OnDestroy kill.
                _tween = BGImage.DOColor(DisplayUtil.MaskBgColor, 0.3f);
            }

            // After 2.8 seconds, once the count has ended at the full score, the buttons unlock
            // and the record check runs exactly once.
            if (!IsAnimationFinished && !_canClick && time > 2.8f)
            {
                IsAnimationFinished = true;
                _canClick = true;
                SetNewRecord();
            }
        }

        private void SetNewRecord()
        {
            _highScore = PlayerPrefs.GetInt(HighScoreKey, 0);
            _nowScore = EndlessBattleController.Instance.Score;
            // Only a strictly higher score is saved and marked as a new record; with no stored
            // value the default of 0 applies.
            if (_nowScore > _highScore)
            {
                PlayerPrefs.SetInt(HighScoreKey, _nowScore);
                NewRecord.SetActive(true);
            }
        }

        void Update()
        {
            ShowScoreMarquee();
        }

        private void OnDisable()
        {
            if (_tween != null)
            {
                _tween.Kill();
            }
        }

        private void OnDestroy()
        {
            if (_tween != null)
            {
                _tween.Kill();
            }
        }
    }
}
