/*
 * Moves a level element once the game starts, either along a line or around a fixed point.
 * InitLinearMove or InitCircleMove stores the data and sets up the starting state. OnGameStart,
 * raised by the BattleController, then builds one speed-based DOTween tween, which is kept alive
 * so ResetMove can restart it.
 */
using UnityEngine;
using DG.Tweening;

namespace DalneLio.Magnetism.Battle
{
    public class SectionMovement : MonoBehaviour
    {
        /// <summary>
        /// Nullable so OnGameStart can tell which init ran; if both are set, linear motion wins.
        /// </summary>
        private LinearMovementData? linearData;
        private CircleMovementData? circleData;
        private Transform rotateRoot;
        private Tweener sectionTweener;

        void Awake()
        {
            BattleController.Instance.GameStartEvent += OnGameStart;
        }

        /// <summary>
        /// 初始化线性运动
        /// </summary>
        public void InitLinearMove(LinearMovementData moveData)
        {
            linearData = moveData;
            // The start point is in parent space and replaces the position SectionElement set.
            transform.localPosition = moveData.StartPoint;
        }

        /// <summary>
        /// 初始化圆周运动
        /// </summary>
        public void InitCircleMove(CircleMovementData moveData)
        {
            circleData = moveData;
            // RotateAxle is created at the scene root, so its position equals FixedPoint.
            // SetParent with false keeps that as its local position, which makes FixedPoint
            // relative to the element's parent. The element then moves under it while keeping its
            // world pose, so rotating the axle swings it around that point.
            rotateRoot = new GameObject("RotateAxle").transform;
            rotateRoot.position = moveData.FixedPoint;
            rotateRoot.localEulerAngles = Vector3.zero;
            rotateRoot.SetParent(transform.parent, false);
            transform.SetParent(rotateRoot, true);
        }

        /// <summary>
        /// 重设运动动画
        /// </summary>
        public void ResetMove()
        {
            // Restarts with its delay included; the tween exists only after OnGameStart has built
            // it.
            sectionTweener.Restart(true);
        }

        void OnGameStart()
        {
            if (linearData != null)
            {
                // SetSpeedBased makes Speed units per second, not a duration. Disabling auto-kill
                // keeps the tween for ResetMove, and SetUpdate(false) runs it on scaled time.
                sectionTweener = transform.DOLocalMove(linearData.Value.EndPoint, linearData.Value.Speed)
                .SetSpeedBased()
                .SetAutoKill(false)
                .SetUpdate(false);
                // Restart loops forever from the start, PingPong loops forever back and forth, and
                // any other loop type plays once.
                switch (linearData.Value.LoopType)
                {
                    case MovementLoopType.Restart:
                        sectionTweener.SetLoops(-1, LoopType.Restart);
                        break;
                    case MovementLoopType.PingPong:
                        sectionTweener.SetLoops(-1, LoopType.Yoyo);
                        break;
                }
            }
            else if (circleData != null)
            {
                // Each loop adds a full turn about local z. Clockwise uses Vector3.back, a
                // negative angle, and being speed-based makes Speed degrees per second, so 90
                // takes 4 s per turn.
                sectionTweener = rotateRoot.DOLocalRotate((circleData.Value.IsClockwise ? Vector3.back : Vector3.forward) * 360, circleData.Value.Speed, RotateMode.LocalAxisAdd)
                .SetSpeedBased()
                .SetAutoKill(false)
                .SetUpdate(false);
                switch (circleData.Value.LoopType)
                {
                    case MovementLoopType.Restart:
                        sectionTweener.SetLoops(-1, LoopType.Restart);
                        break;
                    case MovementLoopType.PingPong:
                        sectionTweener.SetLoops(-1, LoopType.Yoyo);
                        break;
                }
            }
        }

        /// <summary>
        /// Kills the kept tween, since auto-kill is off, and unsubscribes from game start.
        /// </summary>
        void OnDestroy()
        {
            if (sectionTweener != null)
            {
                sectionTweener.Kill();
            }
            BattleController.Instance.GameStartEvent -= OnGameStart;
        }
    }
}
