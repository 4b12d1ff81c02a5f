using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    // The game's own helpers, kept beside I2's LocalizationManager. Arguments are given per language
    // in the order zh-CN, en, ja, ko, zh-TW; any other language gets the English one.
    public static partial class LocalizationManager
    {
        public static T GetCurrentLanguageOfText<T>(T zhCN, T en, T ja, T ko, T zhTW)
        {
            switch (CurrentLanguageCode)
            {
                case "zh-CN":
                    return zhCN;
                case "ja":
                    return ja;
                case "ko":
                    return ko;
                case "zh-TW":
                    return zhTW;
                default:
                    return en;
            }
        }

        public static void AdjustTextSize(Transform textTransform, int zhCN, int en, int ja, int ko, int zhTW)
        {
            Text text = textTransform == null ? null : textTransform.GetComponent<Text>();
            if (text != null)
            {
                text.fontSize = GetCurrentLanguageOfText(zhCN, en, ja, ko, zhTW);
            }
        }

        public static void AdjustTextPosition(Transform textTransform, Vector3 zhCN, Vector3 en, Vector3 ja, Vector3 ko, Vector3 zhTW)
        {
            if (textTransform != null)
            {
                textTransform.localPosition = GetCurrentLanguageOfText(zhCN, en, ja, ko, zhTW);
            }
        }
    }
}
