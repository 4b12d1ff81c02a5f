/*
 * Moves an object up and down between its starting local position (the edge) and a middle point at
 * local y 0.35 or -0.35, depending on direction. Awake records the edge and calls StartMove.
 * CoMove waits a frame, recomputes the middle point, snaps back to the edge, and a frame later
 * allows movement again. Update translates toward the current target, and once within threshold it
 * snaps there and reverses both target and direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class SpecialSection708Separate : MonoBehaviour
    {
        public enum Direction
        {
            Up,
            Down
        }

        public Direction direction;
        public bool canMove = true;
        public float moveSpeed = 1f;
        public float threshold = 0.01f;

        float stopY;
        Vector3 realDir;
        Vector3 targetPos;
        Vector3 midPos;
        Vector3 edgePos;

        void Awake()
        {
            SwitchDirection();

            midPos = new Vector3(transform.localPosition.x, stopY, transform.localPosition.z);
            edgePos = transform.localPosition;
            targetPos = midPos;
            StartMove();
        }

        public void StartMove()
        {
            // Movement is held off for two frames. This lets StartMove restart cleanly from the
            // edge.
            canMove = false;
            StartCoroutine(CoMove());
        }

        IEnumerator CoMove()
        {
            yield return null;

            // Reapplies direction, which also resets realDir. A restart in mid-swing therefore
            // heads toward the middle again.
            SwitchDirection();

            midPos = new Vector3(transform.localPosition.x, stopY, transform.localPosition.z);

            transform.localPosition = edgePos;

            targetPos = midPos;

            StartCoroutine(CoCanMove());
        }

        IEnumerator CoCanMove()
        {
            yield return null;
            canMove = true;
        }

        void Update()
        {
            if (canMove)
            {
                transform.Translate(realDir * Time.deltaTime * moveSpeed);

                // Example for Up, edge y -1: heading to 0.35, at y 0.345 the test gives 0.005 <
                // 0.01, so the object snaps and turns toward -1. Overshooting makes the product
                // negative, so it still triggers even when one frame's step exceeds threshold.
                if ((targetPos.y - transform.localPosition.y) * realDir.y < threshold)
                {
                    transform.localPosition = targetPos;
                    // Vector3 equality in Unity is approximate, so a snapped target compares equal
                    // to edgePos.
                    targetPos = targetPos == edgePos ? midPos : edgePos;
                    realDir = realDir == Vector3.up ? Vector3.down : Vector3.up;
                }
            }
        }

        void SwitchDirection()
        {
            switch (direction)
            {
                case Direction.Up:
                    realDir = Vector3.up;
                    stopY = 0.35f;
                    break;
                case Direction.Down:
                    realDir = Vector3.down;
                    stopY = -0.35f;
                    break;
            }
        }
    }
}
