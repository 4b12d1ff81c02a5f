/*
 * Builds a section in code, saves it as section 114 with MapConverter201509140, and loads it back
 * into new handles. The section holds one linearly moving element with one piece of each of six
 * editor behavior kinds from palette 0, plus a magnetism area. The test compares the converter's
 * output before and after this round trip, then runs the host with "editor" so the saved section
 * plays in the editor's test scene. PERSISTENT_DATA_PATH points at the run's save folder, the
 * engine loop is reset around the work, and SectionMap114.bytes is put back or deleted at the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The README's level-editor example, doing the part of the editor window that is not in src: it places one piece
    // of each kind from MapEditorData's palette and a magnet area, saves them as a section map, marks that section
    // for the editor's test scene (`host editor`), and loads the map back into new handles.
    public static class EditorExample
    {
        /// <summary>
        /// Builds the hierarchy Section, then Element at x 0.5 moving 往返 toward (1, 0) at speed
        /// 0.5, then the pieces, with the area as a second child of Section.
        /// </summary>
        public static Transform Place()
        {
            var root = new GameObject("Section").transform;
            var element = new GameObject("Element").AddComponent<EditorSectionElementBehavior>();
            element.transform.SetParent(root, false);
            element.transform.localPosition = new Vector3(0.5f, 0f, 0f);
            element.运动类型 = EditorMovementType.线性;
            element.运动的终点 = new Vector2(1f, 0f);
            element.线性运动速度 = 0.5f;
            element.线性循环类型 = EditorMovementLoopType.往返;

            List<EditorComponentModel> palette = MapEditorData.Instance.ReadComponentModelList(0);
            // Takes the first palette model of the kind whose hero type is null or RedCube, and
            // names the object after the model's icon file name without its extension. A hero gets
            // its SpriteRenderer on a child called "Hero", every other kind on the piece itself.
            // InitTypeData runs only after the handle is added.
            EditorCommonDataBehavior Piece(System.Type kind, float x, float y, int order)
            {
                EditorComponentModel model = palette.First(m => m.BehaviorType == kind && (m.SectionHeroType == null || m.SectionHeroType == SectionHeroType.RedCube));
                var piece = new GameObject(Path.GetFileNameWithoutExtension(model.IconString));
                piece.transform.SetParent(element.transform, false);
                piece.transform.localPosition = new Vector3(x, y, 0f);
                var sprite = piece;
                if (kind == typeof(EditorHeroBehavior))
                {
                    sprite = new GameObject("Hero");
                    sprite.transform.SetParent(piece.transform, false);
                }
                sprite.AddComponent<SpriteRenderer>().sortingOrder = order;
                // AddComponent with a runtime Type returns the base component, so the handle is
                // cast to the common editor base class.
                var handle = (EditorCommonDataBehavior)piece.AddComponent(kind);
                handle.InitTypeData(model);
                return handle;
            }

            var hero = (EditorHeroBehavior)Piece(typeof(EditorHeroBehavior), 2f, 0.5f, 10);
            hero.是否镜像翻转 = true;
            hero.transform.localEulerAngles = new Vector3(0f, 0f, 30f);
            var end = (EditorEndPointBehavior)Piece(typeof(EditorEndPointBehavior), 2f, -1f, 5);
            end.颜色类型 = EditorEndPointColorType.红色终点;
            Piece(typeof(EditorLinearBlockBehavior), 0f, -2f, 1).transform.localScale = new Vector3(1f, 10f, 1f);
            Piece(typeof(EditorFlatBlockBehavior), -1f, 1f, 2).transform.localScale = new Vector3(2f, 0.5f, 1f);
            Piece(typeof(EditorTrapBehavior), 1f, -1.8f, 3).transform.localScale = new Vector3(1.5f, 1f, 1f);
            EditorCommonDataBehavior iron = Piece(typeof(EditorIronBarBehavior), 0f, 1f, 4);
            // The iron bar moves 绕圈 around (0, 0.5) instead of moving linearly.
            iron.运动类型 = EditorMovementType.绕圈;
            iron.环绕点 = new Vector2(0f, 0.5f);
            iron.线圈运动速度 = 1f;

            var area = new GameObject("Area").AddComponent<EditorMagnetismAreaBehavior>();
            area.transform.SetParent(root, false);
            area.transform.localPosition = new Vector3(0f, 2f, 0f);
            area.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            // One engine step runs before the root is returned, so the new components have been
            // through a frame before anything reads them.
            EngineLoop.Step();
            return root;
        }

        /// <summary>
        /// Collects the data of every element and every area under root, in hierarchy order.
        /// </summary>
        public static SectionMapData Read(Transform root) => new SectionMapData
        {
            Elements = root.GetComponentsInChildren<EditorSectionElementBehavior>().Select(e => e.GetSectionElementData()).ToArray(),
            Areas = root.GetComponentsInChildren<EditorSectionAreaCommonBehavior>().Select(a => a.GetAreaData()).ToArray(),
        };

        public static void Save(int sectionId, Transform root)
        {
            StorageDataUtil.SaveSectionMap(sectionId, Read(root), new MapConverter201509140());
            // The editor scene reads CURRENT_SECTION_KEY to know which saved section to play.
            PlayerPrefs.SetInt(EditorSceneBehavior.CURRENT_SECTION_KEY, sectionId);
        }

        public static Transform Load(int sectionId)
        {
            // Each saved element is rebuilt from palette 0. Each saved area is rebuilt as an
            // EditorMagnetismAreaBehavior, whatever its stored type.
            SectionMapData data = StorageDataUtil.LoadSectionMap(sectionId);
            var root = new GameObject("Section").transform;
            foreach (SectionElementData item in data.Elements)
            {
                var element = new GameObject("Element").AddComponent<EditorSectionElementBehavior>();
                element.transform.SetParent(root, false);
                element.InitElementData(item, MapEditorData.Instance.ReadComponentModelList(0));
            }
            foreach (ISectionArea item in data.Areas)
            {
                var area = new GameObject("Area").AddComponent<EditorMagnetismAreaBehavior>();
                area.transform.SetParent(root, false);
                area.InitAreaData(item);
            }
            EngineLoop.Step();
            return root;
        }
    }

    public class EditorTests
    {
        [Fact]
        public void PiecesPlacedSavedAndLoadedBackIntoHandlesGiveTheSameSection()
        {
            const int section = 114;
            string map = Path.Combine(Application.dataPath, "Resources", "Maps", "SectionMap114.bytes");
            // The file is kept so it can be put back exactly, or deleted if it did not exist
            // before.
            byte[] shipped = File.Exists(map) ? File.ReadAllBytes(map) : null;
            var converter = new MapConverter201509140();
            using (var run = new HostRun())
            {
                // The in-process save writes into the same folder the host run later reads.
                System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", run.SaveFolder);
                Directory.CreateDirectory(run.SaveFolder);
                EngineLoop.Reset();
                try
                {
                    Transform placed = EditorExample.Place();
                    // The expected data is taken before saving, straight from the placed handles.
                    SectionMapConfigData written = converter.GetConfigData(EditorExample.Read(placed));
                    EditorExample.Save(section, placed);

                    Transform loaded = EditorExample.Load(section);
                    SectionMapConfigData reread = converter.GetConfigData(EditorExample.Read(loaded));
                    Assert.Equal(written.Elements, reread.Elements);
                    Assert.Equal(written.Areas, reread.Areas);
                    // Each of the six kinds placed by Place must come back as its own behavior
                    // type.
                    Assert.Equal(6, loaded.GetComponentsInChildren<EditorCommonDataBehavior>().Select(c => c.GetType()).Distinct().Count());
                    Assert.Equal(30f, loaded.GetComponentInChildren<EditorHeroBehavior>().transform.localEulerAngles.z, 3);

                    run.Arguments = "editor";
                    // The scene plays it: every piece shows, and the hero falls onto its end stone, which starts
                    // the section's end (the touch mask goes up).
                    string screen = run.Play("wait 3", "screen").Replace("\r", "");
                    Assert.Contains("NativeRoot\n  SectionElement", screen);
                    foreach (string piece in new[] { "RedCube", "EndStone0", "BarWood", "BoxWood", "Trap0", "ZeroIronBar", "Area0" })
                    {
                        Assert.Contains(piece + "(Clone)", screen);
                    }
                    Assert.Contains("TouchMask\n    Mask", screen);
                }
                finally
                {
                    // Clears the engine objects and the save path override so later in-process
                    // tests start clean.
                    EngineLoop.Reset();
                    System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
                    if (shipped != null)
                    {
                        File.WriteAllBytes(map, shipped);
                    }
                    else
                    {
                        File.Delete(map);
                    }
                }
            }
        }
    }
}
