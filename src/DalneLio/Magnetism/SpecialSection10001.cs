/*
 * Sets a section's mover to a fixed ping-pong path across y 1.12 from x -3.35 to 3.35 at speed 1.
 * On each game start it puts a wood box back at its first recorded local position. On a win it
 * grants decoration 206 when the current section is the last entry of HallowmasSectionIds. Awake
 * configures movement before Start subscribes to the game-start and win signals, and OnDestroy
 * removes both.
 */
using System;
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    public class SpecialSection10001 : MonoBehaviour
    {
        private const int RewardItemId = 206;

        [SerializeField]
        protected SectionMovement movement;
        [SerializeField]
        private Transform woodBox;
        protected LinearMovementData moveData;

        /// <summary>
        /// Stays null until the first game start records the box's position. Every later start
        /// moves the box back to that recorded spot.
        /// </summary>
        private Nullable<Vector3> woodBoxPos = null;

        void Awake()
        {
            InitMoveData();
        }

        void Start()
        {
            BattleController.Instance.GameStartEvent += OnGameStart;
            SignalManager.WinGameSignal.AddListener(GiveRewardForLastActivitySection);
        }

        void OnDestroy()
        {
            BattleController.Instance.GameStartEvent -= OnGameStart;
            SignalManager.WinGameSignal.RemoveListener(GiveRewardForLastActivitySection);
        }

        public void OnGameStart()
        {
            if (woodBox == null)
            {
                return;
            }

            if (!woodBoxPos.HasValue)
            {
                woodBoxPos = woodBox.localPosition;
            }
            else
            {
                woodBox.localPosition = woodBoxPos.Value;
            }
        }

        /// <summary>
        /// Virtual so subclasses can supply another path. It runs in Awake, so movement must
        /// already be assigned in the inspector.
        /// </summary>
        protected virtual void InitMoveData()
        {
            moveData = new LinearMovementData
            {
                LoopType = MovementLoopType.PingPong,
                StartPoint = new Vector2(-3.35f, 1.12f),
                EndPoint = new Vector2(3.35f, 1.12f),
                Speed = 1,
            };

            movement.InitLinearMove(moveData);
        }

        private void GiveRewardForLastActivitySection()
        {
            var activityIds = ActivitySectionDataConfig.HallowmasSectionIds;
            // GetUpperBound(0) is the last index. With five activity IDs, for example, only the
            // section at index 4 grants the reward.
            if (BattleManager.Instance.CurrentSection != activityIds[activityIds.GetUpperBound(0)])
            {
                return;
            }

            // Owning the item already skips both the grant and the window, so the reward and its
            // window appear at most once per player.
            if (PlayerModel.Instance.DecorationList.Contains(RewardItemId))
            {
                return;
            }

            PlayerModel.Instance.DecorationList.Add(RewardItemId);

            DisplayUtil.ShowOKWindow("Window/GivePassSectionReward");
        }
    }
}
