/*
 * Plain value holder for a circular motion: a fixed point, a speed, a turning direction and a loop
 * type, each a freely settable auto-property.
 */
namespace DalneLio.Magnetism.Battle
{
    using UnityEngine;

    public struct CircleMovementData
    {
        public Vector2 FixedPoint
        {
            get;
            set;
        }

        public float Speed
        {
            get;
            set;
        }

        public bool IsClockwise
        {
            get;
            set;
        }

        public MovementLoopType LoopType
        {
            get;
            set;
        }
    }
}
