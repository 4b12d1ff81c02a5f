/*
 * Checks that every section config loads the way a battle loads it and holds both a hero and an
 * end stone. Sections keyed in BattleManager.sectionMagnetismAreaDic are checked through their
 * special-section prefab. All other sections are checked through the components of their stored
 * section map.
 */
using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Every section of SectionConfigData, loaded as BattleManager.CreateSection loads it: a special section's prefab,
    // else its section map.
    public class SectionMapTests
    {
        [Fact]
        public void EverySectionLoadsWithAHeroAndAnEndStone()
        {
            SectionConfigData[] sections = StorageDataUtil.LoadConfigs<SectionConfigData>();
            // With no configs loaded the loop would pass without checking anything, so at least
            // one section is required first.
            Assert.NotEmpty(sections);
            foreach (SectionConfigData section in sections)
            {
                if (BattleManager.sectionMagnetismAreaDic.ContainsKey(section.ID))
                {
                    GameObject prefab = Resources.Load<GameObject>("SpecialSections/SpecialSection" + section.ID);
                    // The section id is put in the failure message, so a missing prefab names its
                    // section instead of failing at the lookups below.
                    Assert.True(prefab != null, section.ID + " has no special-section prefab");
                    // Passing true also searches inactive children, so a hero or end stone that
                    // starts disabled still counts.
                    Assert.NotNull(prefab.GetComponentInChildren<SectionHero>(true));
                    Assert.NotNull(prefab.GetComponentInChildren<EndCollision>(true));
                }
                else
                {
                    // The components of all elements are flattened into one array, so a hero or
                    // end point on any element satisfies the checks below.
                    IElementComponent[] pieces = StorageDataUtil.LoadSectionMap(section.ID).Elements.SelectMany(e => e.Components).ToArray();
                    Assert.True(pieces.Any(p => p.ComponentType == ElementComponentType.Hero), section.ID + " has no hero");
                    Assert.True(pieces.Any(p => p.ComponentType == ElementComponentType.EndPoint), section.ID + " has no end stone");
                }
            }
        }
    }
}
