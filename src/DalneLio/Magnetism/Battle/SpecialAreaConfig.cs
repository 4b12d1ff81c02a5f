/*
 * Plain data types that describe the parts of a level element. ComponentCommonData holds the
 * placement, draw order, physics and movement settings that every part shares. Each part kind
 * implements IElementComponent with its own sizes and type enums, and reports a fixed
 * ElementComponentType so a reader can switch on it and cast back. EndPointData is a class and the
 * rest are structs, so only end points are shared by reference. The structs are boxed when stored
 * through the interface, and casting one back gives a copy.
 */
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
	/// <summary>
	/// Because this is a struct returned by a property, a field such as Mass cannot be set through
	/// component.CommonData directly. Build a new value and assign the whole CommonData instead.
	/// </summary>
	public struct ComponentCommonData
	{
		public Vector2 LocalPosition { get; set; }
		public float LocalRotation { get; set; }
		public bool IsMirrorRotate { get; set; }
		public int OrderInLayer { get; set; }
		public ComponentPhysicType PhysicType { get; set; }
		public float Mass { get; set; }
		public float Friction { get; set; }
		public MovementType MoveType { get; set; }
		/// <summary>
		/// LinearData and CircleData are both stored whatever MoveType holds. Nothing here clears
		/// the one that is not in use.
		/// </summary>
		public LinearMovementData LinearData { get; set; }
		public CircleMovementData CircleData { get; set; }
	}

	public class EndPointData : IElementComponent
	{
		#region implemented abstract members of IElementComponent

		public ComponentCommonData CommonData { get; set; }

		/// <summary>
		/// Computed from the type, so it is never stored or serialized and cannot be changed.
		/// </summary>
		public ElementComponentType ComponentType { get { return ElementComponentType.EndPoint; } }

		#endregion
		public float Length { get; set; }
		public EndPointColorType ColorType { get; set; }
		public EndPointStoneType StoneType { get; set; }
	}

	public struct FlatBlockData : IElementComponent
	{
		#region implemented abstract members of IElementComponent

		public ComponentCommonData CommonData { get; set; }

		public ElementComponentType ComponentType { get { return ElementComponentType.FlatBlock; } }

		#endregion
		public float Width { get; set; }
		public float Height { get; set; }
		public FlatBlockType FlatType { get; set; }
	}

	public struct IronBarData : IElementComponent
	{
		#region implemented abstract members of IElementComponent

		public ComponentCommonData CommonData { get; set; }

		public ElementComponentType ComponentType { get{ return ElementComponentType.IronBar; } }

		#endregion
		public float Length { get; set; }
		public float RespondRadius { get; set; }
		/// <summary>
		/// RespondRadius and MagnetismRate appear both here and on SectionHeroData, so iron bars
		/// and heroes carry their own magnet settings.
		/// </summary>
		public float MagnetismRate { get;  set; }
	}

	public struct LinearBlockData : IElementComponent
	{
		#region implemented abstract members of IElementComponent

		public ComponentCommonData CommonData { get; set; }

		public ElementComponentType ComponentType { get{ return ElementComponentType.LinearBlock; } }

		#endregion
		public float Length { get; set; }
		public LinearBlockType LinearType { get; set; }
	}

	public struct SectionHeroData : IElementComponent
	{
		#region implemented abstract members of IElementComponent

		public ComponentCommonData CommonData { get; set; }

		public ElementComponentType ComponentType {get { return ElementComponentType.Hero; } }

		#endregion
		public float Scale { get; set; }
		public SectionHeroType HeroType { get; set; }
		public float RespondRadius { get; set; }
		public float MagnetismRate { get; set; }
	}

	public struct TrapData : IElementComponent
	{
		#region implemented abstract members of IElementComponent

		public ComponentCommonData CommonData { get; set; }

		public ElementComponentType ComponentType { get{return ElementComponentType.Trap;} }

		#endregion
		public float Length { get; set; }
		public SectionTrapType TrapType { get; set; }
	}

	/// <summary>
	/// The two endpoints are in the same 2D plane as LocalPosition. Speed and LoopType decide how a
	/// mover travels between them.
	/// </summary>
	public struct LinearMovementData
	{
		public Vector2 StartPoint { get; set; }
		public Vector2 EndPoint { get; set; }
		public float Speed { get; set; }
		public MovementLoopType LoopType { get; set; }
	}
}
