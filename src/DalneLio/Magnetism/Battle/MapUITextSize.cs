/*
 * Eases a map label's font size toward 42 while the last entered map id equals MapId, and toward
 * 32 otherwise. Each frame it moves a quarter of the remaining gap. The current map id arrives
 * through EnterMapSignal, which is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Battle
{
    public class MapUITextSize : MonoBehaviour
    {
        private const int TEXT_SIZE_MAX = 42;
        private const int TEXT_SIZE_MIN = 32;
        private const float TEXT_SIZE_SPEED = 0.25f;

        public int MapId;

        /// <summary>
        /// Stays 0 until the first EnterMapSignal.
        /// </summary>
        private int CurMapId;
       
       	private Text _text;

		private void Awake()
		{
			_text = GetComponent<Text> ();
		}

		private void Start()
		{
			SignalManager.EnterMapSignal.AddListener (EnterMapSignal);
			GetComponent<Text> ().fontSize = TEXT_SIZE_MIN;
		}

        public void OnDestroy()
        {
            SignalManager.EnterMapSignal.RemoveListener(EnterMapSignal);
        }

        private void EnterMapSignal(int _mapId)
        {
            CurMapId = _mapId;
        }


		private void Update()
		{
            if (CurMapId == MapId)
            {
                // Rounds up so growth can reach the maximum. For example, at 41 the lerp gives
                // 41.25, which rounds up to 42. Truncating would leave it stuck at 41.
                _text.fontSize = Mathf.CeilToInt(Mathf.Lerp(_text.fontSize, TEXT_SIZE_MAX, TEXT_SIZE_SPEED));
            }
            else
            {
                // Truncation does the same job when shrinking: at 33 the lerp gives 32.75, which
                // becomes 32.
                _text.fontSize = (int)Mathf.Lerp(_text.fontSize, TEXT_SIZE_MIN, TEXT_SIZE_SPEED);
            }
		}
    }
}
