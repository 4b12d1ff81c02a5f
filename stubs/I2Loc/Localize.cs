// Stand-in for I2 Localization's I2.Loc.Localize component: shows its term's translation in the Text on its object.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm;
        public string mTermSecondary;

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        public void SetTerm(string primary, string secondary = null)
        {
            if (primary != null)
            {
                mTerm = primary;
            }
            if (secondary != null)
            {
                mTermSecondary = secondary;
            }
            OnLocalize();
        }

        /// <summary>
        /// Force is ignored and only a UI Text here is updated; I2's Localize also drives other
        /// targets, such as TextMesh.
        /// </summary>
        public void OnLocalize(bool Force = false)
        {
            Text label = GetComponent<Text>();
            if (label != null && !string.IsNullOrEmpty(mTerm))
            {
                label.text = LocalizationManager.GetTermTranslation(mTerm);
            }
        }

        private void OnEnable()
        {
            if (!LocalizationManager.ActiveLocalizers.Contains(this))
            {
                LocalizationManager.ActiveLocalizers.Add(this);
            }
            OnLocalize();
        }

        private void OnDisable()
        {
            LocalizationManager.ActiveLocalizers.Remove(this);
        }
    }
}
