/*
 * Pins the object to the world position it had in Awake, restoring it every frame. In section 511
 * it also resets the rotation in some cases.
 */
namespace DalneLio.Magnetism.Battle
{
    using UnityEngine;

    public class FixPosition : MonoBehaviour
    {
        private Vector3 originPosition;

        private bool _shouldFixRotation = false;

        private void Awake()
        {
            originPosition = this.transform.position;
            if (BattleController.Instance.SectionConfig.ID == 511)
            {
                _shouldFixRotation = true;
            }       
        }

        private void Update()
        {
            // When the fix is active, every fifth frame with exactly one child, Euler angles
            // between 30 and 150 from zero reset to identity; Z 90 resets, Z 340 does not.
            this.transform.position = originPosition;

            //  防止绳子拉到最大长度仍无法全部进入
            if (_shouldFixRotation)
                if (Time.frameCount % 5 == 0)
                    if (this.transform.childCount == 1)
                        if (Vector3.Distance(this.transform.localRotation.eulerAngles, Vector3.zero) <= 150)
                            if (Vector3.Distance(this.transform.localRotation.eulerAngles, Vector3.zero) >= 30)
                                this.transform.localRotation = Quaternion.identity;

        }
    }
}
