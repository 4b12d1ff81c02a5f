/*
 * Drives one event-chapter button. InitButton reads the player's day-mode star records to decide
 * whether the chapter is unlocked, grays the image and lights the stars, then hides the button at
 * its slide start point. DisplayButton and HideButton slide it between that start point and its
 * laid-out position. A click on an unlocked chapter starts a day-mode battle on it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DalneLio.Magnetism.Battle;


namespace DalneLio.Magnetism
{
    //章节节点
    public class ActivitySectionButton : MonoBehaviour
    {
        public const float TweenerDuration = 0.2f;

        public int SectionID;
        public Material GrayMat;
        public Sprite SpriteStarHighlighted;
        public Sprite SpriteStarNormal;

        [SerializeField]
        private Image _image;
        [SerializeField]
        private Image[] _starImages;

        private RectTransform _rectRt;
        private bool _isSectionUnlocked;
        private int _starNum;

        private Vector3 _originAnchoredPos;
        private Vector3 _targetAnchoredPos;

        private Tweener _displayTweener;
        private Tweener _hideTweener;

        private void Awake()
        {
            _rectRt = transform.rectTransform();
        }

        public void InitButton(int sectionId)
        {
            SectionID = sectionId;

            var starDic = PlayerModel.Instance.DayStarRecordDic;
            if (SectionID == ActivitySectionDataConfig.HallowmasBaseSectionId)
            {
                //暂定活动的第一章默认解锁
                _isSectionUnlocked = true;
            }
            else
            {
                // Any record for the previous id unlocks this one, even a record of zero stars;
                // for example, 10003 opens once 10002 has an entry.
                _isSectionUnlocked = starDic.ContainsKey(SectionID - 1);
            }
            _starNum = starDic.ContainsKey(SectionID) ? starDic[SectionID] : 0;

            // A null material lets the Image use its default, so only locked chapters show
            // GrayMat.
            _image.material = _isSectionUnlocked ? null : GrayMat;

            SetStarState();

            // The position from the layout at init time becomes the shown position. The hidden one
            // keeps x and z but uses y 0, so the button slides vertically. This needs _rectRt, so
            // InitButton must run after Awake.
            _targetAnchoredPos = _rectRt.anchoredPosition;
            _originAnchoredPos = new Vector3(_targetAnchoredPos.x,0, _targetAnchoredPos.z);

            // The button starts hidden at the start point until DisplayButton is called.
            gameObject.SetActive(false);
            _rectRt.anchoredPosition = _originAnchoredPos;
        }

        public void OnClickSectionButton()
        {
            if (!_isSectionUnlocked)
            {
                return;
            }

            //设置章节并进入关卡 这里硬编码活动章节
            BattleManager.Instance.CurrentPlayMode = PlayMode.Day;
            BattleManager.Instance.CurrentSection = SectionID;

            //进入游戏
            GameSceneManager.Instance.ChangeScene(GameScene.Battle);
        }

        public void DisplayButton()
        {
            StopAllTweener();
            // The object is activated in OnStart, so it stays invisible until the slide actually
            // begins.
            _displayTweener = _rectRt.DOAnchorPos(_targetAnchoredPos, TweenerDuration)
                .OnStart(() => 
                {
                    gameObject.SetActive(true);
                });
        }

        public void HideButton()
        {
            StopAllTweener();
            _hideTweener =  _rectRt.DOAnchorPos(_originAnchoredPos, TweenerDuration)
                .OnComplete(() => { gameObject.SetActive(false); });
        }

        private void StopAllTweener()
        {
            // Killing whichever tween is running keeps a display and a hide from both moving
            // anchoredPosition at once.
            if (_displayTweener != null && _displayTweener.IsPlaying())
            {
                _displayTweener.Kill();
            }
            if (_hideTweener != null && _hideTweener.IsPlaying())
            {
                _hideTweener.Kill();
            }
        }

        private void SetStarState()
        {
            // _starNum must not exceed _starImages.Length or the indexing throws. For example, 2
            // stars with 3 images lights images 0 and 1 and resets image 2.
            for (int i = 0; i < _starNum; i++)
            {
                _starImages[i].sprite = SpriteStarHighlighted;
            }
            for (int i = _starNum; i < _starImages.Length; i++)
            {
                _starImages[i].sprite = SpriteStarNormal;
            }
        }

        private void OnDestroy()
        {
            // Killing both tweens stops them from moving or deactivating this object after it is
            // destroyed.
            if (_displayTweener != null) _displayTweener.Kill();
            if (_hideTweener != null) _hideTweener.Kill();
        }
    }
}
