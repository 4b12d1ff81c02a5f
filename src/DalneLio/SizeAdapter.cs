using UnityEngine;

namespace DalneLio
{
    /// <summary>
    /// Scales its object to fit the screen: the game is laid out for 1136 x 640, and a narrower
    /// screen shrinks it so the full width shows.
    /// </summary>
    public class SizeAdapter : MonoBehaviour
    {
        private const float DesignWidth = 1136f;
        private const float DesignHeight = 640f;

        private float adapt = 1f;

        public void SetAdapt(float rate)
        {
            adapt = rate;
            ApplyScale(adapt);
        }

        public void SetAdaptAddition(float rate)
        {
            ApplyScale(adapt * rate);
        }

        /// <summary>
        /// 1 for screens as wide as the design or wider, less for narrower ones (0.75 at 4:3).
        /// </summary>
        public static float GetAdaptRate()
        {
            float rate = ((float)Screen.width / Screen.height) / (DesignWidth / DesignHeight);
            return rate < 1f ? rate : 1f;
        }

        private void ApplyScale(float scale)
        {
            transform.localScale = new Vector3(scale, scale, transform.localScale.z);
        }
    }
}
