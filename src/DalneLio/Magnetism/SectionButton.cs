using UnityEngine;
using UnityEngine.UI;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// A section's button on a map; LockGO is shown while the section is out of reach in a mode,
    /// and StarGOs light up to the stars recorded for it in that mode. A tap (EasyTouch picks the
    /// button's collider) on an open section enters its battle; so does a light press on the button,
    /// whose ForceTouchSectionButton shows the section's preview on a force press.
    /// </summary>
    public class SectionButton : MonoBehaviour
    {
        public int SectionID;

        public GameObject LockGO;

        public GameObject[] StarGOs;

        void Awake()
        {
            gameObject.AddComponent<Button>();
            gameObject.AddComponent<ForceTouchSectionButton>().InitForceButton(SectionID, Enter);
        }

        void Start()
        {
            UpdateButtonState(BattleManager.Instance.CurrentPlayMode);
            SignalManager.ExchangeModeSignal.AddListener(UpdateButtonState);
            EasyTouch.On_SimpleTap += OnTap;
        }

        void OnDestroy()
        {
            SignalManager.ExchangeModeSignal.RemoveListener(UpdateButtonState);
            EasyTouch.On_SimpleTap -= OnTap;
        }

        public void UpdateButtonState(PlayMode playMode)
        {
            bool locked = false;
            int stars = 0;
            switch (playMode)
            {
                case PlayMode.Day:
                    locked = SectionID > PlayerModel.Instance.NewDaySection;
                    PlayerModel.Instance.DayStarRecordDic.TryGetValue(SectionID, out stars);
                    break;
                case PlayMode.Night:
                    locked = SectionID > PlayerModel.Instance.NewNightSection;
                    PlayerModel.Instance.NightStarRecordDic.TryGetValue(SectionID, out stars);
                    break;
            }
            if (LockGO != null)
            {
                LockGO.SetActive(locked);
            }
            if (StarGOs != null)
            {
                for (int i = 0; i < StarGOs.Length; i++)
                {
                    StarGOs[i].SetActive(!locked && i < stars);
                }
            }
        }

        private void OnTap(Gesture gesture)
        {
            if (gesture.pickedObject == gameObject)
            {
                Enter();
            }
        }

        private void Enter()
        {
            // CanRestart is false while a scene change runs, so a second tap does not start another.
            if (!BattleModel.IsSectionUnlock(SectionID) || !GameSceneManager.Instance.CanRestart)
            {
                return;
            }
            if (PlayerModel.Instance.CurrentHealth <= 0)
            {
                DisplayUtil.ShowOKCancelWindow(DisplayUtil.Notify_LackLife, () =>
                {
                    DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/FillEnergyWindow"), null, 0.5f);
                });
                return;
            }
            BattleManager.Instance.CurrentSection = SectionID;
            GameSceneManager.Instance.ChangeScene(GameScene.Battle);
        }
    }
}
