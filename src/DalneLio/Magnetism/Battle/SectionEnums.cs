/*
 * Enumerations that describe a section's parts: what kind of element a component is, how it
 * collides and moves and loops, and which hero, block, trap, end point and area variant it uses.
 */
namespace DalneLio.Magnetism.Battle
{
    // Section maps store these as numbers (MapConverter201509140 casts them to and from float), so
    // the order of the members is part of the map format.

    public enum ElementComponentType
    {
        /// <summary>
        /// These are the kinds that an IElementComponent reports as its ComponentType.
        /// </summary>
        Hero,
        FlatBlock,
        LinearBlock,
        IronBar,
        Trap,
        EndPoint
    }

    public enum ComponentPhysicType
    {
        /// <summary>
        /// EditorComponentPhysicType mirrors these four values member by member, so any added or
        /// reordered member needs the same change there.
        /// </summary>
        None,
        Collidable,
        Physic,
        UseGravity
    }

    public enum MovementType
    {
        /// <summary>
        /// EditorMovementType must match these values one by one.
        /// </summary>
        None,
        Linear,
        Circle
    }

    public enum MovementLoopType
    {
        /// <summary>
        /// EditorMovementLoopType must match these values one by one.
        /// </summary>
        Once,
        Restart,
        PingPong
    }

    public enum SectionHeroType
    {
        /// <summary>
        /// The shop preview shows BlueCube for its cube hero and BlueCircle for any other hero
        /// type.
        /// </summary>
        BlueCube,
        RedCube,
        BlueCircle,
        RedCircle
    }

    /// <summary>
    /// Names other than BarWood and Floor are prefab names under "Map{n}/".
    /// </summary>
    public enum LinearBlockType
    {
        BarWood,
        Floor,
        ZeroStick,
        OneDecoration0,
        OneDecoration1,
        OneDecoration2,
        OneStick0,
        OneStick1,
        OneStick2,
        TwoStick,
        ThreeStick1,
        ThreeStick2,
        ThreeStick3
    }

    /// <summary>
    /// Names other than BoxWood are prefab names under "Map{n}/".
    /// </summary>
    public enum FlatBlockType
    {
        /// <summary>
        /// New members belong after SevenDecoration8, because inserting one earlier shifts the
        /// number of every later member and changes what saved maps show.
        /// </summary>
        BoxWood,
        ZeroBlock0, ZeroBlock1, ZeroBlock2, ZeroBlock3, ZeroBlock4, ZeroBlock5, ZeroBlock6,
        ZeroDecoration0, ZeroDecoration1,
        ZeroBox,
        OneBlock0, OneBlock1, OneBlock2, OneBlock3,
        OneDecoration3, OneDecoration4, OneDecoration5, OneDecoration6,
        TwoBlock0, TwoBlock1, TwoBlock2, TwoBlock3, TwoBlock4,
        TwoDecoration0, TwoDecoration1, TwoDecoration2, TwoDecoration3, TwoDecoration4,
        TwoDecoration5, TwoDecoration6, TwoDecoration7, TwoDecoration8, TwoDecoration9,
        ThreeBlock0, ThreeBlock1, ThreeBlock2, ThreeBlock3, ThreeBlock4, ThreeBlock5,
        ThreeDecoration0, ThreeDecoration1, ThreeDecoration2, ThreeDecoration3, ThreeDecoration4, ThreeDecoration5,
        FourBlock0, FourBlock1, FourBlock2, FourBlock3, FourBlock4,
        FourDecoration0, FourDecoration1, FourDecoration2, FourDecoration3,
        FourDecoration4, FourDecoration5, FourDecoration6, FourDecoration7,
        FourBox,
        FiveBlock0, FiveBlock1, FiveBlock2, FiveBlock3,
        FiveDecoration0, FiveDecoration1, FiveDecoration2, FiveDecoration3, FiveDecoration4,
        FiveDecoration5, FiveDecoration6, FiveDecoration7, FiveDecoration8,
        SixBlock0, SixBlock1, SixBlock2, SixBlock3, SixBlock4, SixBlock5, SixBlock6,
        SixDecoration0, SixDecoration1, SixDecoration2, SixDecoration3, SixDecoration4, SixDecoration5, SixDecoration6,
        SixDecoration7, SixDecoration8, SixDecoration9, SixDecoration10, SixDecoration11, SixDecoration12,
        SevenBlock0,
        SevenDecoration0, SevenDecoration1, SevenDecoration2, SevenDecoration3, SevenDecoration4,
        SevenDecoration5, SevenDecoration6, SevenDecoration7, SevenDecoration8
    }

    public enum SectionTrapType
    {
        WhiteTrap,
        GreenTrap,
        SingleTrap
    }

    public enum EndPointStoneType
    {
        Normal,
        SnowCovered,
        Stick,
        Thin,
        Ball,
        Unsymmetric
    }

    public enum EndPointColorType
    {
        /// <summary>
        /// EditorEndPointColorType must match these values one by one.
        /// </summary>
        BlueEnd,
        RedEnd
    }

    public enum SectionAreaType
    {
        /// <summary>
        /// ISectionArea reports its kind as one of these values.
        /// </summary>
        MagnetismEffectivity
    }
}
