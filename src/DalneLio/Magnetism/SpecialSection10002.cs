/*
 * Reuses SpecialSection10001's box reset and win reward, but sets the path to loop type Once along
 * y -0.49 from x -4 to 4 at speed 0.35.
 */
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    public class SpecialSection10002 : SpecialSection10001
    {
        protected override void InitMoveData()
        {
            moveData = new LinearMovementData
            {
                LoopType = MovementLoopType.Once,
                StartPoint = new Vector2(-4f, -0.49f),
                EndPoint = new Vector2(4f, -0.49f),
                Speed = 0.35f,
            };

            movement.InitLinearMove(moveData);
        }
    }
}
