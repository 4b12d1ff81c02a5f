using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// A section's button on a map; LockGO is shown while the section is out of reach in a mode.
    /// </summary>
    public class SectionButton : MonoBehaviour
    {
        public int SectionID;

        public GameObject LockGO;

        public void UpdateButtonState(PlayMode playMode)
        {
            bool locked = false;
            switch (playMode)
            {
                case PlayMode.Day:
                    locked = SectionID > PlayerModel.Instance.NewDaySection;
                    break;
                case PlayMode.Night:
                    locked = SectionID > PlayerModel.Instance.NewNightSection;
                    break;
            }
            if (LockGO != null)
            {
                LockGO.SetActive(locked);
            }
        }
    }
}
