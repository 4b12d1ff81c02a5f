/*
 * Builds the map editor's palette of placeable items. Each EditorComponentModel pairs an icon
 * asset path with the editor behaviour Type for that item and a block, stone, trap, hero or
 * iron-bar enum value. ReadComponentModelList rebuilds one shared list on every call: it adds the
 * entries common to all maps, then the entries for the requested map index through the per-map
 * Insert methods, which in turn use the Add helpers. ReadAreaModelList fills a separate area list
 * once and returns it. Static arrays hold per-map end-point and background image paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalneLio.Magnetism.Battle;
namespace DalneLio.Magnetism
{
	/// <summary>
	/// Both lists are kept as fields and reused, so each Read call returns the same List object. A
	/// list a caller obtained earlier therefore changes when ReadComponentModelList runs again.
	/// </summary>
	public class MapEditorData
	{
		/// <summary>
		/// 组件数据列表
		/// </summary>
		List<EditorComponentModel> ElementModelList = new List<EditorComponentModel>();
		/// <summary>
		/// Filled lazily by ReadAreaModelList on its first call and never cleared afterwards.
		/// </summary>
		List<EditorAreaModel> AreaModelList = new List<EditorAreaModel>();
		public MapEditorData (){}
		
		private static MapEditorData instance = null;
		/// <summary>
		/// Lazily creates the shared instance on first access. The constructor is public, so
		/// separately constructed instances, each with their own lists, can also exist.
		/// </summary>
		public static MapEditorData Instance {
			get {
				if(instance == null){
					instance = new MapEditorData();
				}
				return instance;
			}
		}

#region section images

		/// <summary>
		/// Red end-point images ordered by map folder, Map0 through Map7, which is the same 0–7
		/// range ReadComponentModelList handles.
		/// </summary>
		public static string[] RedImages = new string[8]{"Assets/Textures/Map0/zero_end_red.png","Assets/Textures/Map1/one_end_red.png","Assets/Textures/Map2/two_end_red.png","Assets/Textures/Map3/three_end_red.png","Assets/Textures/Map4/four_end_red.png","Assets/Textures/Map5/five_end_red.png","Assets/Textures/Map6/six_end_red.png","Assets/Textures/Map7/seven_end_red.png"};

		//蓝色的终点文件名--根据地图的关卡号取出不同的图片
		public static string[] BlueImages = new string[8]{"Assets/Textures/Map0/zero_end_blue.png","Assets/Textures/Map1/one_end_blue.png","Assets/Textures/Map2/two_end_blue.png","Assets/Textures/Map3/three_end_blue.png","Assets/Textures/Map4/four_end_blue.png","Assets/Textures/Map5/five_end_blue.png","Assets/Textures/Map6/six_end_blue.png","Assets/Textures/Map7/seven_end_blue.png"};

		/// <summary>
		/// Background images in the same Map0–Map7 order as the end-point arrays; unlike the other
		/// assets here, these are .jpg files.
		/// </summary>
		public static string[] MapFilePaths = new string[8]{"Assets/Textures/Map0/zero_background.jpg","Assets/Textures/Map1/one_background.jpg","Assets/Textures/Map2/two_background.jpg","Assets/Textures/Map3/three_background.jpg","Assets/Textures/Map4/four_background.jpg","Assets/Textures/Map5/five_background.jpg","Assets/Textures/Map6/six_background.jpg","Assets/Textures/Map7/seven_background.jpg"};
#endregion section images

		/// <summary>
		/// Each behaviour Type is looked up once. It is then stored into the BehaviorType of every
		/// model of that kind, which records which editor behaviour class a palette entry belongs
		/// to.
		/// </summary>
		static Type EditorEndPointBehaviorType = typeof(EditorEndPointBehavior);
		static Type EditorFlatBlockBehaviorType = typeof(EditorFlatBlockBehavior);
		static Type EditorHeroBehaviorType = typeof(EditorHeroBehavior);
		static Type EditorIronBarBehaviorType = typeof(EditorIronBarBehavior);
		static Type EditorLinearBlockBehaviorType = typeof(EditorLinearBlockBehavior);
		static Type EditorTrapBehaviorType = typeof(EditorTrapBehavior);
		/// <summary>
		/// 获取区域模型数据
		/// </summary>
		public List<EditorAreaModel> ReadAreaModelList (int mapindex)
		{
			// The check runs only while the list is empty, so the single area entry is added once.
			// Later calls return that same one-entry list whatever mapindex is passed.
			if(AreaModelList.Count == 0){
				EditorAreaModel dataModel0 = new EditorAreaModel();
				dataModel0.IconString = "Assets/Textures/SectionCommon/area_0.png";
				dataModel0.BehaviorType = typeof(EditorMagnetismAreaBehavior);
				AreaModelList.Add(dataModel0);
			}
			return AreaModelList;
		}
		/// <summary>
		/// 获取组件模型数据
		/// </summary>
		public List<EditorComponentModel> ReadComponentModelList (int mapindex)
		{
			// Clearing first makes each call produce one map's palette. Without it, entries from
			// earlier calls, including those for other maps, would pile up in the shared list.
			ElementModelList.Clear();
			// Common entries are added before the map-specific ones, so the map entries always
			// start at index 13. For map 0 the list runs 13 common plus 13 map entries, 26 in
			// total.
			InsertCommonData();
			// The switch has no default branch, so an index outside 0–7 returns only the 13 common
			// entries.
			switch (mapindex) {
			case 0:
				InsertMapZeroData();
				break;
				case 1:
				InsertMapOneData();
				break;
				case 2:
				InsertMapTwoData();
				break;
				case 3:
				InsertMapThreeData();
				break;
				case 4:
				InsertMapFourData();
				break;
				case 5:
				InsertMapFiveData();
				break;
				case 6:
				InsertMapSixData();
				break;
				case 7:
				InsertMapSevenData();
				break;
			}
			return ElementModelList;
		}

		/// <summary>
		/// Adds 13 entries in a fixed order: the wood bar and wood box, four end-point stones,
		/// three traps and four heroes. Only the box and the heroes get UseGravity; the rest keep
		/// whatever PhysicType EditorComponentModel starts with.
		/// </summary>
		void InsertCommonData(){
			EditorComponentModel barWoodDataModel = new EditorComponentModel();
			barWoodDataModel.IconString = "Assets/Textures/SectionCommon/bar_wood.png";
			barWoodDataModel.BehaviorType = EditorLinearBlockBehaviorType;
			barWoodDataModel.LinearBlockType = LinearBlockType.BarWood;
			ElementModelList.Add(barWoodDataModel);

			EditorComponentModel boxWoodDataModel = new EditorComponentModel();
			boxWoodDataModel.IconString = "Assets/Textures/SectionCommon/box_wood.png";
			boxWoodDataModel.BehaviorType = EditorFlatBlockBehaviorType;
			boxWoodDataModel.FlatBlockType = FlatBlockType.BoxWood;
			boxWoodDataModel.PhysicType = ComponentPhysicType.UseGravity;
			ElementModelList.Add(boxWoodDataModel);

			// All four stones share one behaviour Type and differ only in EndPointStoneType, so
			// the editor tells them apart by that enum value and not by their behaviour.
			EditorComponentModel endStone0DataModel = new EditorComponentModel();
			endStone0DataModel.IconString = "Assets/Textures/SectionCommon/end_stone_0.png";
			endStone0DataModel.BehaviorType = EditorEndPointBehaviorType;
			endStone0DataModel.EndPointStoneType = EndPointStoneType.Normal;
			ElementModelList.Add(endStone0DataModel);

			EditorComponentModel endStone1DataModel = new EditorComponentModel();
			endStone1DataModel.IconString = "Assets/Textures/SectionCommon/end_stone_1.png";
			endStone1DataModel.BehaviorType = EditorEndPointBehaviorType;
			endStone1DataModel.EndPointStoneType = EndPointStoneType.SnowCovered;
			ElementModelList.Add(endStone1DataModel);

			EditorComponentModel endStone2DataModel = new EditorComponentModel();
			endStone2DataModel.IconString = "Assets/Textures/SectionCommon/end_stone_2.png";
			endStone2DataModel.BehaviorType = EditorEndPointBehaviorType;
			endStone2DataModel.EndPointStoneType = EndPointStoneType.Stick;
			ElementModelList.Add(endStone2DataModel);

			EditorComponentModel endStone3DataModel = new EditorComponentModel();
			endStone3DataModel.IconString = "Assets/Textures/SectionCommon/end_stone_3.png";
			endStone3DataModel.BehaviorType = EditorEndPointBehaviorType;
			endStone3DataModel.EndPointStoneType = EndPointStoneType.Thin;
			ElementModelList.Add(endStone3DataModel);

			// The three traps share EditorTrapBehavior as well and are distinguished only by
			// SectionTrapType.
			EditorComponentModel trap0DataModel = new EditorComponentModel();
			trap0DataModel.IconString = "Assets/Textures/SectionCommon/trap_0.png";
			trap0DataModel.BehaviorType = EditorTrapBehaviorType;
			trap0DataModel.SectionTrapType = SectionTrapType.WhiteTrap;
			ElementModelList.Add(trap0DataModel);

			EditorComponentModel trap1DataModel = new EditorComponentModel();
			trap1DataModel.IconString = "Assets/Textures/SectionCommon/trap_1.png";
			trap1DataModel.BehaviorType = EditorTrapBehaviorType;
			trap1DataModel.SectionTrapType = SectionTrapType.GreenTrap;
			ElementModelList.Add(trap1DataModel);

			EditorComponentModel trap2DataModel = new EditorComponentModel();
			trap2DataModel.IconString = "Assets/Textures/SectionCommon/trap_2.png";
			trap2DataModel.BehaviorType = EditorTrapBehaviorType;
			trap2DataModel.SectionTrapType = SectionTrapType.SingleTrap;
			ElementModelList.Add(trap2DataModel);
			
			// All four hero variants use UseGravity, and they differ only in SectionHeroType and
			// icon.
			EditorComponentModel blueCircleDataModel = new EditorComponentModel();
			blueCircleDataModel.IconString = "Assets/Textures/SectionCommon/blue_circle_section.png";
			blueCircleDataModel.BehaviorType = EditorHeroBehaviorType;
			blueCircleDataModel.SectionHeroType = SectionHeroType.BlueCircle;
			blueCircleDataModel.PhysicType = ComponentPhysicType.UseGravity;
			ElementModelList.Add(blueCircleDataModel);

			EditorComponentModel blueCubeDataModel = new EditorComponentModel();
			blueCubeDataModel.IconString = "Assets/Textures/SectionCommon/blue_cube_section.png";
			blueCubeDataModel.BehaviorType = EditorHeroBehaviorType;
			blueCubeDataModel.SectionHeroType = SectionHeroType.BlueCube;
			blueCubeDataModel.PhysicType = ComponentPhysicType.UseGravity;
			ElementModelList.Add(blueCubeDataModel);

			EditorComponentModel redCircleDataModel = new EditorComponentModel();
			redCircleDataModel.IconString = "Assets/Textures/SectionCommon/red_circle_section.png";
			redCircleDataModel.BehaviorType = EditorHeroBehaviorType;
			redCircleDataModel.SectionHeroType = SectionHeroType.RedCircle;
			redCircleDataModel.PhysicType = ComponentPhysicType.UseGravity;
			ElementModelList.Add(redCircleDataModel);

			
			EditorComponentModel redCubeDataModel = new EditorComponentModel();
			redCubeDataModel.IconString = "Assets/Textures/SectionCommon/red_cube_section.png";
			redCubeDataModel.BehaviorType = EditorHeroBehaviorType;
			redCubeDataModel.SectionHeroType = SectionHeroType.RedCube;
			redCubeDataModel.PhysicType = ComponentPhysicType.UseGravity;
			ElementModelList.Add(redCubeDataModel);
		}
		/// <summary>
		/// Pairs paths[i] with types[i] to make one flat-block entry per path. The loop length
		/// comes from paths, so a shorter types array throws IndexOutOfRangeException, and extra
		/// types entries are ignored. PhysicType is not set here.
		/// </summary>
		void AddFlatBlockType(string[] paths,FlatBlockType[] types){
			for( int i = 0; i < paths.Length; i++){
				EditorComponentModel temp = new EditorComponentModel();
				temp.IconString = paths[i];
				temp.BehaviorType = EditorFlatBlockBehaviorType;
				temp.FlatBlockType = types[i];
				ElementModelList.Add(temp);
			}
		}

		/// <summary>
		/// Works the same way as AddFlatBlockType but creates linear-block entries. It has the same
		/// index pairing, and the loop length again comes from paths.
		/// </summary>
		void AddLinearBlockType(string[] paths,LinearBlockType[] types){
			for( int i = 0; i < paths.Length; i++){
				EditorComponentModel temp = new EditorComponentModel();
				temp.IconString = paths[i];
				temp.BehaviorType = EditorLinearBlockBehaviorType;
				temp.LinearBlockType = types[i];
				ElementModelList.Add(temp);
			}
		}

		/// <summary>
		/// Adds one iron-bar entry for the given icon. It sets ComponentType, not a block enum, and
		/// always applies UseGravity.
		/// </summary>
		void AddIronComponentType(string path){
			EditorComponentModel temp = new EditorComponentModel();
			temp.IconString = path;
			temp.BehaviorType = EditorIronBarBehaviorType;
			temp.ComponentType = ElementComponentType.IronBar;
			temp.PhysicType = ComponentPhysicType.UseGravity;
			ElementModelList.Add(temp);
		}

		/// <summary>
		/// Map 0 adds 9 flat entries, 2 linear entries, 1 iron bar and 1 box, which is 13 entries;
		/// with the common ones the list holds 26.
		/// </summary>
		void InsertMapZeroData(){
			AddFlatBlockType(new string[9]{"Assets/Textures/Map0/zero_block_0.png",	"Assets/Textures/Map0/zero_block_1.png",	"Assets/Textures/Map0/zero_block_2.png"	,"Assets/Textures/Map0/zero_block_3.png",	"Assets/Textures/Map0/zero_block_4.png",	"Assets/Textures/Map0/zero_block_5.png",	"Assets/Textures/Map0/zero_block_6.png"	,"Assets/Textures/Map0/zero_decoration_0.png",	"Assets/Textures/Map0/zero_decoration_1.png"},
			new FlatBlockType[9]{FlatBlockType.ZeroBlock0,	FlatBlockType.ZeroBlock1,	FlatBlockType.ZeroBlock2,	FlatBlockType.ZeroBlock3	,FlatBlockType.ZeroBlock4	,FlatBlockType.ZeroBlock5	,FlatBlockType.ZeroBlock6	,FlatBlockType.ZeroDecoration0	,FlatBlockType.ZeroDecoration1});
			// LinearBlockType.Floor is used again for maps 1, 2 and 3, each time with that map's
			// own floor icon. The enum value alone therefore does not identify the map.
			AddLinearBlockType(new string[2]{"Assets/Textures/Map0/zero_floor.png",	"Assets/Textures/Map0/zero_stick.png"},
			new LinearBlockType[2]{LinearBlockType.Floor	,LinearBlockType.ZeroStick});
			AddIronComponentType("Assets/Textures/Map0/zero_ironbar.png");

			// The box is built by hand instead of through AddFlatBlockType, because that helper
			// cannot set UseGravity.
			EditorComponentModel boxWoodDataModel = new EditorComponentModel();
			boxWoodDataModel.IconString = "Assets/Textures/Map0/zero_box.png";
			boxWoodDataModel.BehaviorType = EditorFlatBlockBehaviorType;
			boxWoodDataModel.FlatBlockType = FlatBlockType.ZeroBox;
			boxWoodDataModel.PhysicType = ComponentPhysicType.UseGravity;
			ElementModelList.Add(boxWoodDataModel);
		}

		/// <summary>
		/// Map 1 adds 8 flat and 7 linear entries, 15 in all, for a 28-entry list. It has no iron
		/// bar and no box. Three decoration images are registered as linear blocks, not flat ones.
		/// </summary>
		void InsertMapOneData(){
			AddFlatBlockType(new string[8]{"Assets/Textures/Map1/one_block_0.png","Assets/Textures/Map1/one_block_1.png","Assets/Textures/Map1/one_block_2.png","Assets/Textures/Map1/one_block_3.png","Assets/Textures/Map1/one_decoration_3.png","Assets/Textures/Map1/one_decoration_4.png","Assets/Textures/Map1/one_decoration_5.png","Assets/Textures/Map1/one_decoration_6.png"},
				new FlatBlockType[8]{FlatBlockType.OneBlock0,FlatBlockType.OneBlock1,FlatBlockType.OneBlock2,FlatBlockType.OneBlock3,FlatBlockType.OneDecoration3,FlatBlockType.OneDecoration4,FlatBlockType.OneDecoration5,FlatBlockType.OneDecoration6});
			
			AddLinearBlockType(new string[7]{"Assets/Textures/Map1/one_decoration_0.png","Assets/Textures/Map1/one_decoration_1.png","Assets/Textures/Map1/one_decoration_2.png","Assets/Textures/Map1/one_floor.png","Assets/Textures/Map1/one_stick_0.png","Assets/Textures/Map1/one_stick_1.png","Assets/Textures/Map1/one_stick_2.png"},
				new LinearBlockType[7]{LinearBlockType.OneDecoration0,LinearBlockType.OneDecoration1,LinearBlockType.OneDecoration2,LinearBlockType.Floor,LinearBlockType.OneStick0,LinearBlockType.OneStick1,LinearBlockType.OneStick2});
		}

		/// <summary>
		/// Map 2 adds 15 flat and 2 linear entries. That makes 17, for a 30-entry list with no iron
		/// bar.
		/// </summary>
		void InsertMapTwoData(){
			AddFlatBlockType(new string[15]{"Assets/Textures/Map2/two_block_0.png","Assets/Textures/Map2/two_block_1.png","Assets/Textures/Map2/two_block_2.png","Assets/Textures/Map2/two_block_3.png","Assets/Textures/Map2/two_block_4.png","Assets/Textures/Map2/two_decoration_0.png","Assets/Textures/Map2/two_decoration_1.png","Assets/Textures/Map2/two_decoration_2.png","Assets/Textures/Map2/two_decoration_3.png","Assets/Textures/Map2/two_decoration_4.png","Assets/Textures/Map2/two_decoration_5.png","Assets/Textures/Map2/two_decoration_6.png","Assets/Textures/Map2/two_decoration_7.png","Assets/Textures/Map2/two_decoration_8.png","Assets/Textures/Map2/two_decoration_9.png"},
				new FlatBlockType[15]{FlatBlockType.TwoBlock0	,FlatBlockType.TwoBlock1	,FlatBlockType.TwoBlock2	,FlatBlockType.TwoBlock3	,FlatBlockType.TwoBlock4	,FlatBlockType.TwoDecoration0	,FlatBlockType.TwoDecoration1	,FlatBlockType.TwoDecoration2	,FlatBlockType.TwoDecoration3	,FlatBlockType.TwoDecoration4	,FlatBlockType.TwoDecoration5	,FlatBlockType.TwoDecoration6	,FlatBlockType.TwoDecoration7	,FlatBlockType.TwoDecoration8	,FlatBlockType.TwoDecoration9});

			AddLinearBlockType(new string[2]{"Assets/Textures/Map2/two_stick.png","Assets/Textures/Map2/two_floor.png"},
				new LinearBlockType[2]{LinearBlockType.TwoStick	,LinearBlockType.Floor});
		}

		/// <summary>
		/// Map 3 adds 12 flat entries, 4 linear entries and 1 iron bar. That makes 17, for a
		/// 30-entry list.
		/// </summary>
		void InsertMapThreeData(){
			AddFlatBlockType(new string[12]{"Assets/Textures/Map3/three_floor.png",	"Assets/Textures/Map3/three_block_0.png",	"Assets/Textures/Map3/three_block_1.png",	"Assets/Textures/Map3/three_block_2.png",	"Assets/Textures/Map3/three_block_3.png",	"Assets/Textures/Map3/three_block_4.png",	"Assets/Textures/Map3/three_block_5.png",	"Assets/Textures/Map3/three_decoration_0.png",	"Assets/Textures/Map3/three_decoration_1.png",	"Assets/Textures/Map3/three_decoration_2.png",	"Assets/Textures/Map3/three_decoration_3.png",	"Assets/Textures/Map3/three_decoration_4.png"},	
				new FlatBlockType[12]{FlatBlockType.ThreeDecoration5,	FlatBlockType.ThreeBlock0,	FlatBlockType.ThreeBlock1,	FlatBlockType.ThreeBlock2	,FlatBlockType.ThreeBlock3	,FlatBlockType.ThreeBlock4	,FlatBlockType.ThreeBlock5	,FlatBlockType.ThreeDecoration0	,FlatBlockType.ThreeDecoration1	,FlatBlockType.ThreeDecoration2	,FlatBlockType.ThreeDecoration3	,FlatBlockType.ThreeDecoration4});
			
			AddLinearBlockType(new string[4]{"Assets/Textures/Map3/three_floor.png",	"Assets/Textures/Map3/three_stick_1.png",	"Assets/Textures/Map3/three_stick_2.png",	"Assets/Textures/Map3/three_stick_3.png"},
				new LinearBlockType[4]{LinearBlockType.Floor,LinearBlockType.ThreeStick1,	LinearBlockType.ThreeStick2,	LinearBlockType.ThreeStick3});

			AddIronComponentType("Assets/Textures/Map3/three_ironbar.png");
		}

		/// <summary>
		/// Map 4 adds 13 flat entries, an iron bar and a gravity box. That makes 15, for a 28-entry
		/// list.
		/// </summary>
		void InsertMapFourData(){
			AddFlatBlockType(new string[13]{"Assets/Textures/Map4/four_block_0.png",	"Assets/Textures/Map4/four_block_1.png",	"Assets/Textures/Map4/four_block_2.png",	"Assets/Textures/Map4/four_block_3.png",	"Assets/Textures/Map4/four_block_4.png",	"Assets/Textures/Map4/four_decoration_0.png",	"Assets/Textures/Map4/four_decoration_1.png",	"Assets/Textures/Map4/four_decoration_2.png",	"Assets/Textures/Map4/four_decoration_3.png",	"Assets/Textures/Map4/four_decoration_4.png",	"Assets/Textures/Map4/four_decoration_5.png",	"Assets/Textures/Map4/four_decoration_6.png",	"Assets/Textures/Map4/four_decoration_7.png"},
				new FlatBlockType[13]{FlatBlockType.FourBlock0,	FlatBlockType.FourBlock1,	FlatBlockType.FourBlock2,	FlatBlockType.FourBlock3,	FlatBlockType.FourBlock4,	FlatBlockType.FourDecoration0,	FlatBlockType.FourDecoration1,	FlatBlockType.FourDecoration2,	FlatBlockType.FourDecoration3,	FlatBlockType.FourDecoration4,	FlatBlockType.FourDecoration5,	FlatBlockType.FourDecoration6,	FlatBlockType.FourDecoration7});

			AddIronComponentType("Assets/Textures/Map4/four_ironbar.png");

			// As in map 0, this box is built by hand so that it can carry UseGravity, which the
			// flat-block helper never sets.
			EditorComponentModel boxWoodDataModel = new EditorComponentModel();
			boxWoodDataModel.IconString = "Assets/Textures/Map4/four_box.png";
			boxWoodDataModel.BehaviorType = EditorFlatBlockBehaviorType;
			boxWoodDataModel.FlatBlockType = FlatBlockType.FourBox;
			boxWoodDataModel.PhysicType = ComponentPhysicType.UseGravity;
			ElementModelList.Add(boxWoodDataModel);
		}

		/// <summary>
		/// Map 5 adds 13 flat entries and an iron bar. That makes 14, for a 27-entry list.
		/// </summary>
		void InsertMapFiveData(){
			AddFlatBlockType(new string[13]{"Assets/Textures/Map5/five_block_0.png",	"Assets/Textures/Map5/five_block_1.png",	"Assets/Textures/Map5/five_block_2.png",	"Assets/Textures/Map5/five_block_3.png",	"Assets/Textures/Map5/five_decoration_0.png",	"Assets/Textures/Map5/five_decoration_1.png",	"Assets/Textures/Map5/five_decoration_2.png",	"Assets/Textures/Map5/five_decoration_3.png",	"Assets/Textures/Map5/five_decoration_4.png",	"Assets/Textures/Map5/five_decoration_5.png",	"Assets/Textures/Map5/five_decoration_6.png",	"Assets/Textures/Map5/five_decoration_7.png",	"Assets/Textures/Map5/five_decoration_8.png"},
				new FlatBlockType[13]{FlatBlockType.FiveBlock0,	FlatBlockType.FiveBlock1,	FlatBlockType.FiveBlock2,	FlatBlockType.FiveBlock3,	FlatBlockType.FiveDecoration0,	FlatBlockType.FiveDecoration1,	FlatBlockType.FiveDecoration2,	FlatBlockType.FiveDecoration3,	FlatBlockType.FiveDecoration4,	FlatBlockType.FiveDecoration5,	FlatBlockType.FiveDecoration6,	FlatBlockType.FiveDecoration7,	FlatBlockType.FiveDecoration8});

			AddIronComponentType("Assets/Textures/Map5/five_ironbar.png");
		}

		/// <summary>
		/// Map 6 adds 20 flat entries and an iron bar. That makes 21, for a 34-entry list, the
		/// largest palette.
		/// </summary>
		void InsertMapSixData(){
			AddFlatBlockType(new string[20]{"Assets/Textures/Map6/six_block_0.png",	"Assets/Textures/Map6/six_block_1.png",	"Assets/Textures/Map6/six_block_2.png",	"Assets/Textures/Map6/six_block_3.png",	"Assets/Textures/Map6/six_block_4.png",	"Assets/Textures/Map6/six_block_5.png",	"Assets/Textures/Map6/six_block_6.png",	"Assets/Textures/Map6/six_decoration_0.png",	"Assets/Textures/Map6/six_decoration_1.png",	"Assets/Textures/Map6/six_decoration_2.png",	"Assets/Textures/Map6/six_decoration_3.png",	"Assets/Textures/Map6/six_decoration_4.png",	"Assets/Textures/Map6/six_decoration_5.png",	"Assets/Textures/Map6/six_decoration_6.png",	"Assets/Textures/Map6/six_decoration_7.png",	"Assets/Textures/Map6/six_decoration_8.png",	"Assets/Textures/Map6/six_decoration_9.png",	"Assets/Textures/Map6/six_decoration_10.png",	"Assets/Textures/Map6/six_decoration_11.png",	"Assets/Textures/Map6/six_decoration_12.png"},
				new FlatBlockType[20]{FlatBlockType.SixBlock0,	FlatBlockType.SixBlock1,	FlatBlockType.SixBlock2,	FlatBlockType.SixBlock3,	FlatBlockType.SixBlock4,	FlatBlockType.SixBlock5,	FlatBlockType.SixBlock6,	FlatBlockType.SixDecoration0,	FlatBlockType.SixDecoration1,	FlatBlockType.SixDecoration2,	FlatBlockType.SixDecoration3,	FlatBlockType.SixDecoration4,	FlatBlockType.SixDecoration5,	FlatBlockType.SixDecoration6,	FlatBlockType.SixDecoration7,	FlatBlockType.SixDecoration8,	FlatBlockType.SixDecoration9,	FlatBlockType.SixDecoration10,	FlatBlockType.SixDecoration11,	FlatBlockType.SixDecoration12});

			AddIronComponentType("Assets/Textures/Map6/six_ironbar.png");
		}

		/// <summary>
		/// Map 7 adds 10 flat entries and an iron bar. That makes 11, for a 24-entry list, the
		/// smallest among maps 0–7.
		/// </summary>
		void InsertMapSevenData(){
			AddFlatBlockType(new string[10]{"Assets/Textures/Map7/seven_block_0.png",	"Assets/Textures/Map7/seven_decoration_0.png",	"Assets/Textures/Map7/seven_decoration_1.png",	"Assets/Textures/Map7/seven_decoration_2.png",	"Assets/Textures/Map7/seven_decoration_3.png",	"Assets/Textures/Map7/seven_decoration_4.png",	"Assets/Textures/Map7/seven_decoration_5.png",	"Assets/Textures/Map7/seven_decoration_6.png",	"Assets/Textures/Map7/seven_decoration_7.png",	"Assets/Textures/Map7/seven_decoration_8.png"},
				new FlatBlockType[10]{FlatBlockType.SevenBlock0,	FlatBlockType.SevenDecoration0,	FlatBlockType.SevenDecoration1,	FlatBlockType.SevenDecoration2,	FlatBlockType.SevenDecoration3,	FlatBlockType.SevenDecoration4,	FlatBlockType.SevenDecoration5,	FlatBlockType.SevenDecoration6,	FlatBlockType.SevenDecoration7,	FlatBlockType.SevenDecoration8});

			AddIronComponentType("Assets/Textures/Map7/seven_ironbar.png");
		}
	}
}
