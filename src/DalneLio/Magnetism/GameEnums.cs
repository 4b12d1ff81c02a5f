namespace DalneLio.Magnetism
{
    public enum GameScene
    {
        Null,
        Logo,
        Loading,
        Story,
        Menu,
        Battle,
        EndlessBattle,
        Transation
    }

    /// <summary>
    /// BattleManager.CurrentPlayMode is never set before the player first picks a mode, so a
    /// new game plays in FirstPlay, the default value. FirstPlay is the day mode itself: a first
    /// play saves day progress and reports day achievements, and the timer of the guided sections
    /// 100-102 and 107 is left to the guide in day mode, which SpecialElementController loads in
    /// FirstPlay. Normal is the day mode's name in the quick actions (QickActionEnum.NORMAL).
    /// </summary>
    public enum PlayMode
    {
        FirstPlay,
        Day = FirstPlay,
        Normal = Day,
        Night,
        Endless
    }

    public enum SectionMode
    {
        TimeLimit,
        PowerLimit,
        HeroLimit
    }

    /// <summary>
    /// The name is the ES2 key saved once the story has been seen.
    /// </summary>
    public enum StoryKey
    {
        FIRST_STORY_KEY
    }

    /// <summary>
    /// The names are the quick action shortcut types; QuickActionManager casts the index of the
    /// matching name, so the values stay 0, 1, 2, ...
    /// </summary>
    public enum QickActionEnum
    {
        NONE,
        NORMAL,
        NIGHT,
        ENDLESS,
        SHOP
    }

    public enum OPERATE_TYPE
    {
        WIN_TYPE,
        LOSE_TYPE,
        PAUSE_TYPE
    }

    /// <summary>
    /// The shop's type buttons pass these values as ints (ShopItemType.PitchOnType).
    /// </summary>
    public enum DecorationItemType
    {
        Skin,
        Clothing,
        FingerFX
    }

    public enum ItemLootSource
    {
        Free,
        Buy,
        StarUnlock
    }

    public enum DailyMissionType
    {
        CompleteDayNewSection,
        CompleteNightNewSection
    }
}
