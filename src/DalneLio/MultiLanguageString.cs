using I2.Loc;

namespace DalneLio
{
    /// <summary>
    /// A text in each of the game's languages; CurrentString follows I2's current language and
    /// falls back to English for a language left empty.
    /// </summary>
    public class MultiLanguageString
    {
        public string English { get; set; }
        public string SimplifiedChinese { get; set; }
        public string Korean { get; set; }
        public string Japanese { get; set; }
        public string TraditionalChinese { get; set; }

        public string CurrentString
        {
            get
            {
                string text = LocalizationManager.GetCurrentLanguageOfText(SimplifiedChinese, English, Japanese, Korean, TraditionalChinese);
                return string.IsNullOrEmpty(text) ? English : text;
            }
        }
    }
}
