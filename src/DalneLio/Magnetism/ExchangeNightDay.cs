/*
 * Swaps a sprite renderer between day and night art. It follows the battle's current mode at Start
 * and then each mode change sent through SignalManager, and unsubscribes on destroy.
 */
using DalneLio.Magnetism.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    public class ExchangeNightDay : MonoBehaviour
    {
        public Sprite DaySprite;
        public Sprite NightSprite;
        public SpriteRenderer spriteRenderer;

        public void Awake()
        {
            SignalManager.ExchangeModeSignal.AddListener(OnExchangeMode);
        }

        private void Start()
        {
            // Subscribing does not set a sprite by itself, so the current mode is applied once
            // here. Endless or any other mode leaves the sprite unchanged.
            OnExchangeMode(BattleManager.Instance.CurrentPlayMode);
        }

        private void OnExchangeMode(PlayMode mode)
        {
            switch (mode)
            {
                case PlayMode.Day:
                    spriteRenderer.sprite = DaySprite;
                    break;
                case PlayMode.Night:
                    spriteRenderer.sprite = NightSprite;
                    break;
            }
        }


        private void OnDestroy()
        {
            SignalManager.ExchangeModeSignal.RemoveListener(OnExchangeMode);
        }
    }
}
