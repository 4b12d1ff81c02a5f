/*
 * Sets a component's sprite or Spine skeleton data to match the current I2 Localization language,
 * and holds the localized share, ranking, tip and guide strings used elsewhere. The serialized
 * target type picks the path once, in Awake: IMAGE sets the Image sprite and SKELETON_ANIM sets
 * the SkeletonAnimation data asset. Both paths map the language code to one of five assets and
 * fall back to the English asset. The static helpers read the current language code from
 * LocalizationManager.
 */
using UnityEngine;
using DalneLio.Magnetism;

public class LanguageHandler : MonoBehaviour
{
    [Header("请在Inspector中把我放在SkeletonAnimation上面")]
    [SerializeField]
    TartgetResource _tartgetResource;
    [SerializeField]
    SkeletonResources _skeletonResources;
    [SerializeField]
    SpriteResources _spriteResources;

    enum TartgetResource
    {
        IMAGE,
        SKELETON_ANIM,
    }

    [System.Serializable]
    public class SkeletonResources
    {
        public SkeletonDataAsset ChineseSimplefy;
        public SkeletonDataAsset Enlish;
        public SkeletonDataAsset ChineseTraditional;
        public SkeletonDataAsset Japanese;
        public SkeletonDataAsset Kore;
    }
    [System.Serializable]
    public class SpriteResources
    {
        public Sprite ChineseSimplefy;
        public Sprite Enlish;
        public Sprite ChineseTraditional;
        public Sprite Japanese;
        public Sprite Kore;
    }
    void Awake()
    {
        // Language assets are applied here in Awake, and nothing in this class subscribes to later
        // language changes.
        OnResetLanguage();
    }
    void OnResetLanguage()
    {
        switch (_tartgetResource)
        {
            case TartgetResource.IMAGE:
                ResetImage();
                break;
            case TartgetResource.SKELETON_ANIM:
                ResetSkeletonAnim();
                break;
        }
    }

    void ResetImage()
    {
        var img = GetComponent<UnityEngine.UI.Image>();
        Sprite sp = null;
        // Codes are matched exactly, so "zh-CN" picks ChineseSimplefy, while a code such as "fr"
        // takes the default branch to Enlish.
        switch (GetCurrentLanguageString())
        {
            case "zh-CN":
                sp = _spriteResources.ChineseSimplefy;
                break;
            case "ko":
                sp = _spriteResources.Kore;
                break;
            case "ja":
                sp = _spriteResources.Japanese;
                break;
            case "zh-TW":
                sp = _spriteResources.ChineseTraditional;
                break;
            case "en":
            default:
                sp = _spriteResources.Enlish;
                break;
        }
        // An empty slot for a listed language also falls back to Enlish; if Enlish is empty too,
        // the sprite becomes null.
        if (sp == null)
        {
            sp = _spriteResources.Enlish;
        }
        img.sprite = sp;
    }

    void ResetSkeletonAnim()
    {
        var skeletonAnimation = GetComponent<SkeletonAnimation>();
        SkeletonDataAsset skeletonData = null;
        switch (GetCurrentLanguageString())
        {
            case "zh-CN":
                skeletonData = _skeletonResources.ChineseSimplefy;
                break;
            case "ko":
                skeletonData = _skeletonResources.Kore;
                break;
            case "ja":
                skeletonData = _skeletonResources.Japanese;
                break;
            case "zh-TW":
                skeletonData = _skeletonResources.ChineseTraditional;
                break;
            case "en":
            default:
                skeletonData = _skeletonResources.Enlish;
                break;
        }
        if (skeletonData == null)
        {
            skeletonData = _skeletonResources.Enlish;
        }
        // Unlike ResetImage, this path leaves the existing skeleton data in place when no asset
        // was found.
        if (skeletonData != null)
        {
            skeletonAnimation.skeletonDataAsset = skeletonData;
        }
        Debug.Log(skeletonAnimation.skeletonDataAsset.name);
    }

    /// <summary>
    /// ShareSDKManager passes these five titles to GetCurrentLanguageOfText in the order cn, en,
    /// ja, ko, tw.
    /// </summary>
    public const string cn_ShareTitle = "好游戏推荐";
    public const string tw_ShareTitle = "好遊戲推薦嘍！";
    public const string en_ShareTitle = "Funny game!";
    public const string ko_ShareTitle = "좋은 게임 추천!";
    public const string ja_ShareTitle = "面白いゲームオススメ";

    /// <summary>
    /// Each content array has five entries that ShareSDKManager reads by index: 0 for a normal win,
    /// 1 for a loss, 2 and 3 around the endless score, and 4 for the world map. Every language
    /// array must keep that length and order.
    /// </summary>
    public static string[] cn_contentS = new string[]{"玩MR.Q，便便蹲到麻，各种求挑战！","求帮助！臣妾过不去啊!","我又一次突破了极限！","分!"
        ,"太烧脑了，你能全三星通关吗？"};
    public static string[] tw_contentS = new string[] { "玩Mr.Q，便便時ㄍ一ㄥ到腿麻，真的超級贊！", "SOS！！！這關玩到腦脫線！", "最高分耶！等你們來破我的", "分記錄嘍！", 
        "太燒腦啦！真不信誰能全滿星通關！" };
    public static string[] en_contentS = new string[] { "Mr.Q is amazing, I won again!", "Hmmm...Mr.Q is extremely hard, help me!", "I challenge myself once more! My record is: "
    , "score!", "This game is incredible, Can you clear it?" };
    public static string[] ko_contentS = new string[] { "화장실에 가다가 미스터 Q에 빠져 다리에 쥐날 정도. 도전들, 얼른 와라!", "도와줘! 제가 넘어가지 못하고 있어요!", "또 기록을 갱신했습니다!", "점!",
        "너무 어렵네. 별 3개로 관문을 뚫을 수 있어요?" };
    public static string[] ja_contentS = new string[] { "ミスターキューにハマってトイレ時間が長くなっちゃう。どんどん挑戦してこい！", "助けて！アタシできないんだもの！", "もう一度限界を超えた！", "点だ!",
        "難しすぎる！あなたは三ツ星でクリアできますか？" };

    public const string cn_beat = "您击败了\n";
    public const string cn_people = "的人";
    public const string tw_beat = "擊敗了\n";
    public const string tw_people="的人";
    public const string en_beat = "You have defeat\n";
    public const string en_people = "other players";
    public const string ko_beat = "당신은 격파했다\n";
    public const string ko_people = "의 사람";
    public const string ja_beat = "あなたは\n";
    public const string ja_people = "の人を破った";
    /// <summary>
    /// Each tip constant packs three tips separated by '|'.
    /// </summary>
    public const string cn_tip = "完成右上角的每日任务可得钻石|完成右上角的每日任务可得钻石|完成右上角的每日任务可得钻石";
    public const string tw_tip = "完成右上角的每日任務可得鑽石|看廣告可充能量|点击设置菜单的机器人图标开启或关闭压力感应";
    public const string en_tip = "Finish the daily missions to get diamonds on the right-top corner|Watching ads can supply energy free|Click the robot button Under setting menu to oper or close the 3D touch";
    public const string ja_tip = "完成右上あたりの毎日任務を獲得できるダイヤモンドですよね|観覧広告で無料のエネルギーを補給しなければならない|セットメニューのロボットのアイコンをクリックすると、または閉鎖に誘導する3D touch";
    public const string ko_tip = "완성 주십시오 의 일일 임무 를 받 을 수 있다. 다이아몬드 이여|관람 광고 를 공짜 로 에너지 를 보충 한 다|Click the robot button Under setting menu to open or close the 3D touch";

     
    public const string operationSuccess = "성공적인 작업";
    public const string operationFailed = "작업이 실패";
    public const string cn_GuideClickToGoOn = "点击继续";
    public const string tw_GuideClickToGoOn = "点击继续";
    public const string en_GuideClickToGoOn = "Click to continue";
    public const string ja_GuideClickToGoOn = "続行をクリック";
    public const string ko_GuideClickToGoOn = "Click to continue";

    public static bool IsCurrentChinese()
    {
        // The comparison is exact, so "zh-TW" counts as not Chinese here; LoadingManager uses this
        // to choose its icon and to show the law object.
        return I2.Loc.LocalizationManager.CurrentLanguageCode.Equals("zh-CN");
    }

    public static string GetCurrentLanguageString()
    {
        // Returns the code unchanged, and the switches in ResetImage and ResetSkeletonAnim compare
        // against it.
        return I2.Loc.LocalizationManager.CurrentLanguageCode;
    }
}
