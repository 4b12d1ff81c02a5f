/*
 * Keeps a single TouchMask that shows or hides an overlay object to block touches; a second copy
 * removes its own component in Awake. Switching can also toggle EasyTouch UI compatibility, but
 * only when asked and while the menu scene is current.
 */
using UnityEngine;




namespace DalneLio.Magnetism
{
    public class TouchMask : MonoBehaviour
    {
        public static TouchMask Instance;
        public GameObject TouchMaskGO;
        void Awake()
        {
            if (Instance != null)
            {
                Destroy(this);
                return;
            }
            Instance = this;
        }

        public void SwitchTouchMask(bool enable, bool changeEasyTouch = false)
        {
            TouchMaskGO.SetActive(enable);
            if (changeEasyTouch && GameSceneManager.Instance.CurrentScene == GameScene.Menu)
            {
                EasyTouch.SetUICompatibily(enable);
            }
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
