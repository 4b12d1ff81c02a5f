using System;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// Sits beside a renderer and reports when it comes into or goes out of any camera's view.
    /// </summary>
    public class VisibleNotification : MonoBehaviour
    {
        public event Action<bool> VisibleChangedEvent;

        private void OnBecameVisible()
        {
            if (VisibleChangedEvent != null)
            {
                VisibleChangedEvent(true);
            }
        }

        private void OnBecameInvisible()
        {
            if (VisibleChangedEvent != null)
            {
                VisibleChangedEvent(false);
            }
        }
    }
}
