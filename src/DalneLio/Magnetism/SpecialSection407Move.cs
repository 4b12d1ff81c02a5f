/*
 * Moves the object at moveSpeed along one axis, chosen from direction in Awake. It stops for good
 * once it enters a trigger named StopDetector, because nothing sets canMove back to true.
 */
using System;
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class SpecialSection407Move : MonoBehaviour
    {
        public enum Direction
        {
            Left,
            Right,
            Up,
            Down
        }

        private const string stopDetector = "StopDetector";

        public Direction direction = Direction.Right;
        public bool canMove = true;
        public float moveSpeed = 1f;

        Vector3 realDir;

        void Awake()
        {
            // direction is read only here, so changing it after Awake has no effect.
            SwitchDirection();
        }

        void Update()
        {
            if (canMove)
            {
                // Translate uses the object's local axes by default, so a rotated object moves
                // along its own right or up. At speed 1, that is one unit per second.
                transform.Translate(realDir * Time.deltaTime * moveSpeed);
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            Debug.Log("in trigger enter 2d");
            if (other.name.Equals(stopDetector))
            {
                Debug.Log("in equals");
                canMove = false;
            }
        }

        void SwitchDirection()
        {
            switch (direction)
            {
                case Direction.Left:
                    realDir = Vector3.left;
                    break;
                case Direction.Right:
                    realDir = Vector3.right;
                    break;
                case Direction.Up:
                    realDir = Vector3.up;
                    break;
                case Direction.Down:
                    realDir = Vector3.down;
                    break;
            }
        }
    }
}
