namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// One part of a section element: a hero, a block, an iron bar, a trap or an end point.
    /// </summary>
    public interface IElementComponent
    {
        ComponentCommonData CommonData { get; set; }

        ElementComponentType ComponentType { get; }
    }

    public interface ISectionArea
    {
        SectionAreaCommonData AreaCommonData { get; set; }

        SectionAreaType AreaType { get; }
    }
}
