/*
 * Zeroes the object's world rotation every frame, so it stays upright under a rotating parent.
 */
namespace DalneLio.Magnetism.Battle
{
    using UnityEngine;

    public class FloatDecorationAdjuster : MonoBehaviour
    {
        void Update()
        {
            this.transform.eulerAngles = Vector3.zero;
        }
    }
}
