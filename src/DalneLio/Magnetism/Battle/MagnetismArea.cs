/*
 * Turns touches on this sprite into world positions sent on the section touch signal, and keeps a
 * trail effect under each finger. A finger is tracked only if its touch starts on this object.
 * While it stays on the object, every touch-down frame is converted at depth 5.5 and dispatched.
 * Dragging off or lifting returns the effect to the battle controller. InitMagnetismArea scales
 * the sprite so its half-width equals the given radius.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// 磁力区
    /// </summary>
    public class MagnetismArea : MonoBehaviour
    {
        /// <summary>
        /// 此区域半径
        /// </summary>
        private float areaRadius = 0;

        /// <summary>
        /// 手指轨迹特效
        /// </summary>
        private Dictionary<int, Transform> fingerFXDic;

        private void Awake()
        {
            // The handlers are hooked to static EasyTouch events here and unhooked in OnDestroy,
            // so they stop firing once this component is gone.
            EasyTouch.On_TouchStart += OnTouchStart;
            EasyTouch.On_TouchUp += OnTouchUp;
            EasyTouch.On_TouchDown += OnTouchDown;
            fingerFXDic = new Dictionary<int, Transform>();
        }

        /// <summary>
        /// 重置磁力区
        /// </summary>
        public void ResetMagnetismArea()
        {
            // Unlike touch up, a reset destroys the effects instead of recycling them. Entries
            // already destroyed are skipped, and then the map is emptied.
            foreach (var item in fingerFXDic)
            {
                if (item.Value != null)
                {
                    Destroy(item.Value.gameObject);
                }
            }
            fingerFXDic.Clear();
        }

        /// <summary>
        /// 初始化区域范围
        /// </summary>
        /// <param name="radius"></param>
        public void InitMagnetismArea(float radius)
        {
            areaRadius = radius;
            // The bounds are in world space and already include the current scale, so the ratio
            // assumes unit scale. With a half-width of 2 and a radius of 3, the scale becomes 1.5.
            float scaleFix = areaRadius / GetComponent<SpriteRenderer>().bounds.extents.x;
            transform.localScale = new Vector3(scaleFix, scaleFix, 1);
        }

        private void OnTouchStart(Gesture gesture)
        {
            if (gesture.pickedObject == gameObject)
            {
                GameObject fx = BattleController.Instance.GetFingerFX();
                // Dictionary.Add throws if this finger index already has an entry, so a finger
                // gets a new effect only after its earlier one was removed.
                fingerFXDic.Add(gesture.fingerIndex, fx.transform);
                // The z value of 5.5 is the distance in front of the camera used for the
                // screen-to-world conversion; the same depth is used for dispatched touches.
                fx.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, 5.5f));
                fx.SetActive(true);
            }
        }

        private void OnTouchDown(Gesture gesture)
        {
            // Only fingers whose touch started on this area are handled. A finger that drags in
            // from outside, or returns after leaving, produces no signal.
            if (fingerFXDic.ContainsKey(gesture.fingerIndex))
            {
                if (gesture.pickedObject == gameObject)
                {
                    Vector3 touchInScreen = new Vector3(gesture.position.x, gesture.position.y, 5.5f);
                    Vector3 position = Camera.main.ScreenToWorldPoint(touchInScreen);
                    // The signal carries the world point and the gesture to the iron bodies, which
                    // apply their forces from it.
                    SignalManager.SectionTouchSignal.Dispatch(position,gesture);
                    fingerFXDic[gesture.fingerIndex].position = position;
                }
                else
                {
                    // Sliding off the area ends tracking for this finger and gives its effect back
                    // to the controller.
                    BattleController.Instance.RecycleFingerFX(fingerFXDic[gesture.fingerIndex].gameObject);
                    fingerFXDic.Remove(gesture.fingerIndex);
                }
            }
        }

        private void OnTouchUp(Gesture gesture)
        {
            if (fingerFXDic.ContainsKey(gesture.fingerIndex))
            {
                // Lifting releases the effect only if this area still tracks the finger.
                BattleController.Instance.RecycleFingerFX(fingerFXDic[gesture.fingerIndex].gameObject);
                fingerFXDic.Remove(gesture.fingerIndex);
            }
        }

        private void OnDestroy()
        {
            EasyTouch.On_TouchDown -= OnTouchDown;
            EasyTouch.On_TouchStart -= OnTouchStart;
            EasyTouch.On_TouchUp -= OnTouchUp;
        }
    }
}
