/*
 * Holds configuration and level-map data. PhysicConfigData and SectionConfigData implement
 * IStorable with constant paths. Loading uses a resources-relative path with a savelocation query,
 * and saving uses StorageDataUtil.ConfigResourceSavePrefix joined to the same file name, so every
 * instance refers to one shared file. A level map has two forms. SectionMapConfigData packs
 * elements and areas into flat float arrays under a version string. SectionMapData holds them as
 * typed SectionElementData entries and ISectionArea values.
 */
using UnityEngine;
using System;

namespace DalneLio.Magnetism.Battle
{
	/// <summary>
	/// Global physics tuning grouped by object kind: cube hero, circle hero, block, iron bar, trap
	/// and end stone. Each kind has a mass and a friction, and the heroes and iron also have
	/// magnetism rates, split by colour for heroes.
	/// </summary>
	[Serializable]
	public struct PhysicConfigData : IStorable
	{
		public float FingerMagnetismRadius { get; set; }

		public float CubeHeroMass { get; set; }
		public float CubeHeroFriction { get; set; }
		public float BlueCubeMagnetismRate { get; set; }
		public float RedCubeMagnetismRate { get; set; }

		public float CircleHeroMass { get; set; }
		public float CircleHeroFriction { get; set; }
		public float BlueCircleMagnetismRate { get; set; }
		public float RedCircleMagnetismRate { get; set; }

		public float BlockMass { get; set; }
		public float BlockFriction { get; set; }

		public float IronBarMass { get; set; }
		public float IronBarFriction { get; set; }
		public float IronMagnetismRate { get; set; }

		public float TrapMass { get; set; }
		public float TrapFriction { get; set; }

		public float EndStoneMass { get; set; }
		public float EndStoneFriction { get; set; }

		/// <summary>
		/// Constant for every instance. Changing it moves the file that all readers load.
		/// </summary>
		public string LoadPath{ get{return "Configs/PhysicConfigData.bytes?savelocation=resources";}}

		public string SavePath{ get{ return StorageDataUtil.ConfigResourceSavePrefix + "Configs/PhysicConfigData.bytes";}}
	}

	public struct MagnetismAreaData : ISectionArea
	{
		#region implemented abstract members of ISectionArea

		public SectionAreaCommonData AreaCommonData { get; set; }

		/// <summary>
		/// The area type is fixed by the struct, so only the position in AreaCommonData and Radius
		/// vary.
		/// </summary>
		public SectionAreaType AreaType { get { return SectionAreaType.MagnetismEffectivity; } }

		#endregion
		public float Radius { get; set; }
	}

	public struct SectionAreaCommonData
	{
		public Vector2 LocalPosition { get; set; }
	}

	[Serializable]
	public struct SectionConfigData : IStorable
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int ID { get; set; }
		public int MapID { get; set; }
		public int UnlockCount { get; set; }
		public int OriginPower { get; set; }
		public int DarkDelay { get; set; }
		public SectionMode Mode { get; set; }
		/// <summary>
		/// A default-constructed value leaves this array null. Check it before indexing, even when
		/// Mode needs no parameters.
		/// </summary>
		public int[] ModeParams { get; set; }

		public string LoadPath{ get{ return "Configs/SectionConfigData.bytes?savelocation=resources"; } }

		public string SavePath{ get{ return StorageDataUtil.ConfigResourceSavePrefix + "Configs/SectionConfigData.bytes";} }
	}

	/// <summary>
	/// One placed element with its own position and movement. IsAxle marks the element as an axle.
	/// Components lists the parts mounted on it, and each part carries its own CommonData offsets.
	/// </summary>
	public struct SectionElementData
	{
		public bool IsAxle { get; set; }
		public Vector2 LocalPosition { get; set; }
		public MovementType MoveType { get; set; }
		public LinearMovementData LinearData { get; set; }
		public CircleMovementData CircleData { get; set; }
		/// <summary>
		/// May mix class and struct parts. Editing a struct part taken from this array changes only
		/// a copy until it is written back.
		/// </summary>
		public IElementComponent[] Components { get; set; }
	}

	[Serializable]
	public struct SectionMapConfigData
	{
		public string Version { get; set; }
		/// <summary>
		/// IsAxle(1 or 0) + LocalPosX + LocalPosY + MoveType + LinearData1 + LinearData2 + LinearSpeed
		/// + LinearLoopType + CircleCenterX + CircleCenterY + NumOfPointsInCircle
		/// + LocalRotation + IsMirrorRotate + OrderInLayer 12 + ElementComponentType + (SectionHeroType + RespondRadius + MagnetismRate)
		/// + (LinearBlockType) + (FlatBlockType) + (TrapType) + (RespondRadius)
		/// + IronMagnetismRate + (Length) + (Width) + (Height) + Scale
		/// + EndType + StoneType + ComponentPhysicType + Mass + Friction
		/// </summary>
		public float[] Elements { get; set; }
		/// <summary>
		/// MagnetismEffectivity
		/// </summary>
		public float[] Areas { get; set; }
	}

	/// <summary>
	/// The typed form of SectionMapConfigData, with the float arrays already split into elements,
	/// components and areas.
	/// </summary>
	public struct SectionMapData
	{
		public SectionElementData[] Elements { get; set; }
		public ISectionArea[] Areas { get; set; }
	}
}
