/*
 * Spins the object around the z axis at rotateSpeed degrees per second. It pauses while a trigger
 * named ElementRootStop overlaps it and resumes when that trigger leaves.
 */
using System;
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class SpecialSection208Rotate : MonoBehaviour
    {
        public enum Direction
        {
            ClockWise = 1,
            AntiClockWise = -1
        }

        private const string stopperName = "ElementRootStop";

        public float rotateSpeed = 15f;
        public bool canRotate = true;
        public Direction direction = Direction.ClockWise;

        void Update()
        {
            if (canRotate)
            {
                // For ClockWise at the default speed, this turns -15 degrees per second around z.
                // AntiClockWise flips the sign to +15.
                transform.Rotate(Vector3.back * (int)direction * rotateSpeed * Time.deltaTime);
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.name.Equals(stopperName))
            {
                canRotate = false;
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (other.name.Equals(stopperName))
            {
                canRotate = true;
            }
        }
    }
}
