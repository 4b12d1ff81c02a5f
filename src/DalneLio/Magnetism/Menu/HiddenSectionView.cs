/*
 * Unlocks a hidden map section for the current play mode. Once the player's newest section in that
 * mode is at least 814 and that mode's recorded stars total at least 360, it sets the newest
 * section to 815 and saves PlayerModel. It then tints the road with the mode's color and shows
 * Root. The check runs in Awake and again on every mode-change signal, and the subscription is
 * removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using DalneLio.Magnetism.Battle;
using System.Collections.Generic;

namespace DalneLio.Magnetism.Menu
{
    public class HiddenSectionView : MonoBehaviour
    {
        public Color DayRoadColor;
        public Color NightRoadColor;
        public Image RoadImage;
        public GameObject Root;
        /// <summary>
        /// SectionID is the section the player must reach, HiddenSectionID is the section unlocked,
        /// and totalStar is the required sum of stars.
        /// </summary>
        int SectionID = 814;
        int HiddenSectionID = 815;
        int totalStar = 360;

        void Awake()
        {
            PlayMode mode = BattleManager.Instance.CurrentPlayMode;
            switch (mode)
            {
                case PlayMode.Day:
                    CheckDayUnlock();
                    break;
                case PlayMode.Night:
                default:
                    CheckNightUnlock();
                    break;
            }

            SignalManager.ExchangeModeSignal.AddListener(OnChangeMode);
        }

        private void OnChangeMode(PlayMode mode)
        {
            // Root is hidden first, so switching to a mode that is not unlocked leaves it hidden.
            // Endless and any other mode use the night records.
            Root.SetActive(false);
            switch (mode)
            {
                case PlayMode.Day:
                    CheckDayUnlock();
                    break;
                case PlayMode.Night:
                default:
                    CheckNightUnlock();
                    break;
            }

        }

        private void CheckDayUnlock()
        {
            int num = 0;
            foreach (KeyValuePair<int, int> item in PlayerModel.Instance.DayStarRecordDic)
            {
                num += item.Value;
            }
            // For example, NewDaySection 814 with a star sum of 360 unlocks the section. Because
            // 815 still passes the check, later calls write 815 again and save again.
            if (PlayerModel.Instance.NewDaySection >= SectionID && num >= totalStar)
            {
                OpenSection(PlayMode.Day);
                RoadImage.color = DayRoadColor;
                Root.SetActive(true);
            }
        }

        private void CheckNightUnlock()
        {
            int num = 0;
            foreach (KeyValuePair<int, int> item in PlayerModel.Instance.NightStarRecordDic)
            {
                num += item.Value;
            }
            if (PlayerModel.Instance.NewNightSection >= SectionID && num >= totalStar)
            {
                OpenSection(PlayMode.Night);
                RoadImage.color = NightRoadColor;
                Root.SetActive(true);
            }
        }

        /// <summary>
        /// Only Day and Night change the newest section, but the player model is saved in every
        /// case.
        /// </summary>
        private void OpenSection(PlayMode mode)
        {
            switch (mode)
            {
                case PlayMode.Day:
                    PlayerModel.Instance.NewDaySection = HiddenSectionID;
                    break;
                case PlayMode.Night:
                    PlayerModel.Instance.NewNightSection = HiddenSectionID;
                    break;
                default:
                    break;
            }
            PlayerModel.Instance.SavePlayerModel();
        }

        void OnDestroy()
        {
            SignalManager.ExchangeModeSignal.RemoveListener(OnChangeMode);
        }
    }
}
