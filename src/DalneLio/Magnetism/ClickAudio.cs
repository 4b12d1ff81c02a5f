/*
 * Plays a sound when the attached Button is clicked: the shared click sound, the cancel sound, or
 * the assigned custom clip, chosen by the inspector-set type. The listener is added in Awake and
 * removed in OnDestroy, so the button keeps no handler for a destroyed component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    [RequireComponent(typeof(Button))]
    public class ClickAudio : MonoBehaviour
    {
        public enum AudioType
        {
            Click,
            Cancel,
            Custom
        }

        public AudioType ClickAudioType;
        /// <summary>
        /// Used only when ClickAudioType is Custom.
        /// </summary>
        public AudioClip CustomSound;
        private Button button;

        void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            switch (ClickAudioType)
            {
                case AudioType.Click:
                    AudioManager.Instance.PlayClickSound();
                    break;
                case AudioType.Cancel:
                    AudioManager.Instance.PlayCancelSound();
                    break;
                case AudioType.Custom:
                    AudioManager.Instance.PlaySound(CustomSound);
                    break;
            }
        }

        void OnDestroy()
        {
            button.onClick.RemoveListener(OnClick);
        }
    }
}
