using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// Turns a section layout into its stored form and back; one implementation per map version.
    /// </summary>
    public interface IMapConvertable
    {
        SectionMapConfigData GetConfigData(SectionMapData sectionMapData);

        SectionMapData GetSectionMapData(SectionMapConfigData configData);
    }
}
