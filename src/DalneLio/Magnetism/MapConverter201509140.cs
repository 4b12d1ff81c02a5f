/*
 * Converts a section layout to and from two flat float arrays, one for elements and one for areas,
 * and tags the result with the version string "201509140". Writing walks the objects depth first
 * and appends every field in a fixed order. Reading walks the arrays with running cursors in
 * exactly the same order, so a field added, removed or reordered on one side must be mirrored on
 * the other. Each array starts with its item count, each component list is preceded by its length,
 * and optional blocks appear only when an earlier type value calls for them. Progress in both
 * directions lives in instance fields, so one converter should not run two conversions at once.
 */
using UnityEngine;
using System.Collections.Generic;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism {
	public class MapConverter201509140 : IMapConvertable {

		/// <summary>
		/// Output buffers, cleared at the start of every GetConfigData so an instance can be
		/// reused.
		/// </summary>
		private List<float> configElementList = new List<float>();
		private List<float> configAreaList = new List<float>();


		#region Get SectionMapConfigData

		public SectionMapConfigData GetConfigData(SectionMapData sectionMapData)
		{
			configElementList.Clear();
			configAreaList.Clear();

			GetConfigElements(sectionMapData.Elements);

			GetConfigAreas(sectionMapData.Areas);

			var mapData = new SectionMapConfigData();
			mapData.Version = "201509140";
			mapData.Elements = configElementList.ToArray();
			mapData.Areas = configAreaList.ToArray();

			return mapData;
		}
			
		/// <summary>
		/// Layout is [count, element, element, …]; an empty array writes just [0].
		/// </summary>
		private void GetConfigElements(SectionElementData[] elements)
		{
			configElementList.Add(elements.Length);

			for(var i = 0; i < elements.Length; i++)
			{
				GetConfigElement(elements[i]);
			}
		}

		/// <summary>
		/// An element is written as isAxle (1/0), x, y, moveType, an optional movement block, a
		/// component count and then the components. For example, a non-axle element at (2,3) with a
		/// move type that is neither Linear nor Circle and no components writes 0, 2, 3, moveType,
		/// 0.
		/// </summary>
		private void GetConfigElement(SectionElementData element)
		{
			configElementList.Add((element.IsAxle) ? 1 : 0);
			configElementList.Add(element.LocalPosition.x);
			configElementList.Add(element.LocalPosition.y);

			// Enum values are stored as floats, which hold small integers exactly, and are cast
			// back when read.
			configElementList.Add((int)element.MoveType);

			switch(element.MoveType)
			{
			case MovementType.Linear:

				GetConfigLinearMove(element.LinearData);
				break;

			case MovementType.Circle:

				GetConfigCircleMove(element.CircleData);
				break;
			}

			configElementList.Add(element.Components.Length);

			for(var i = 0; i < element.Components.Length; i++)
			{
				GetConfigComponent(element.Components[i]);
			}
		}
			
		/// <summary>
		/// Six values: start x, start y, end x, end y, speed, loop type; GetSectionLinearMove reads
		/// them back in this order.
		/// </summary>
		private void GetConfigLinearMove(LinearMovementData linearData)
		{
			configElementList.Add(linearData.StartPoint.x);
			configElementList.Add(linearData.StartPoint.y);

			configElementList.Add(linearData.EndPoint.x);
			configElementList.Add(linearData.EndPoint.y);

			configElementList.Add(linearData.Speed);
			configElementList.Add((int)linearData.LoopType);
		}

		/// <summary>
		/// Five values: fixed x, fixed y, speed, clockwise (1/0), loop type.
		/// </summary>
		private void GetConfigCircleMove(CircleMovementData circleData)
		{
			configElementList.Add(circleData.FixedPoint.x);
			configElementList.Add(circleData.FixedPoint.y);

			configElementList.Add(circleData.Speed);
			configElementList.Add((circleData.IsClockwise) ? 1 : 0);
			configElementList.Add((int)circleData.LoopType);
		}

		/// <summary>
		/// The common part is type, x, y, rotation, mirror (1/0), order and physic type. Next comes
		/// mass (Physic/UseGravity only), friction (Collidable/Physic/UseGravity), move type with
		/// its block, and finally per-type fields. So a Collidable component writes friction but no
		/// mass, while a Physic one writes mass and then friction.
		/// </summary>
		private void GetConfigComponent(IElementComponent component)
		{
			configElementList.Add((int)component.ComponentType);
			configElementList.Add(component.CommonData.LocalPosition.x);
			configElementList.Add(component.CommonData.LocalPosition.y);
			configElementList.Add(component.CommonData.LocalRotation);
			configElementList.Add((component.CommonData.IsMirrorRotate) ? 1 : 0);
			configElementList.Add(component.CommonData.OrderInLayer);

			configElementList.Add((int)component.CommonData.PhysicType);

			switch(component.CommonData.PhysicType)
			{
			case ComponentPhysicType.Physic:
			case ComponentPhysicType.UseGravity:

				configElementList.Add(component.CommonData.Mass);
				break;
			}

			switch(component.CommonData.PhysicType)
			{
			case ComponentPhysicType.Collidable:
			case ComponentPhysicType.Physic:
			case ComponentPhysicType.UseGravity:
				
				configElementList.Add(component.CommonData.Friction);
				break;
			}

			configElementList.Add((int)component.CommonData.MoveType);

			switch(component.CommonData.MoveType)
			{
			case MovementType.Linear:
				
				GetConfigLinearMove(component.CommonData.LinearData);
				break;

			case MovementType.Circle:
				
				GetConfigCircleMove(component.CommonData.CircleData);
				break;
			}

			// Component types with no case here write no extra fields, which keeps the reader
			// aligned.
			switch(component.ComponentType)
			{
			case ElementComponentType.Hero:

				// Each cast expects ComponentType to match the concrete class; a mismatch throws
				// InvalidCastException.
				var heroData = (SectionHeroData)component;

				configElementList.Add(heroData.Scale);
				configElementList.Add((int)heroData.HeroType);
				configElementList.Add(heroData.RespondRadius);
				configElementList.Add(heroData.MagnetismRate);
				break;

			case ElementComponentType.FlatBlock:

				var flatBlockData = (FlatBlockData)component;

				configElementList.Add(flatBlockData.Width);
				configElementList.Add(flatBlockData.Height);
				configElementList.Add((int)flatBlockData.FlatType);
				break;

			case ElementComponentType.LinearBlock:

				var linearBlockData = (LinearBlockData)component;

				configElementList.Add(linearBlockData.Length);
				configElementList.Add((int)linearBlockData.LinearType);
				break;

			case ElementComponentType.IronBar:

				var ironBarData = (IronBarData)component;

				configElementList.Add(ironBarData.Length);
				configElementList.Add(ironBarData.RespondRadius);
				configElementList.Add(ironBarData.MagnetismRate);
				break;

			case ElementComponentType.Trap:

				var trapData = (TrapData)component;

				configElementList.Add(trapData.Length);
				configElementList.Add((int)trapData.TrapType);
				break;

			case ElementComponentType.EndPoint:

				var endPoint = (EndPointData)component;

				configElementList.Add(endPoint.Length);
				configElementList.Add((int)endPoint.ColorType);
				configElementList.Add((int)endPoint.StoneType);
				break;
			}
		}

		/// <summary>
		/// Areas go into their own list, which starts with its own count.
		/// </summary>
		private void GetConfigAreas(ISectionArea[] areas)
		{
			configAreaList.Add(areas.Length);

			for(var i = 0; i < areas.Length; i++)
			{
				GetConfigArea(areas[i]);
			}
		}

		/// <summary>
		/// An area is written as type, x, y, plus a radius only for Magnetism.
		/// </summary>
		private void GetConfigArea(ISectionArea area)
		{
			configAreaList.Add((int)area.AreaType);
			configAreaList.Add(area.AreaCommonData.LocalPosition.x);
			configAreaList.Add(area.AreaCommonData.LocalPosition.y);

			switch(area.AreaType)
			{
			case SectionAreaType.MagnetismEffectivity:

				var magnetismArea = (MagnetismAreaData)area;

				configAreaList.Add(magnetismArea.Radius);
				break;
			}
		}

		#endregion


		#region Get SectionMapData

		/// <summary>
		/// Read state: the arrays are referenced as given, and the two cursors advance with every
		/// value consumed.
		/// </summary>
		private float[] configElements;
		private float[] configAreas;

		private int elementIndex;
		private int areaIndex;

		public SectionMapData GetSectionMapData(SectionMapConfigData configData)
		{
			configElements = configData.Elements;
			configAreas = configData.Areas;

			// The cursors are reset on every call. Arrays shorter than their counts imply make a
			// later read throw IndexOutOfRangeException.
			this.elementIndex = 0;
			this.areaIndex = 0;

			var mapData = new SectionMapData();
			mapData.Elements = GetSectionElements();
			mapData.Areas = GetSectionAreas();

			return mapData;
		}

		private SectionElementData[] GetSectionElements()
		{
			// The first value is the element count, truncated to int by the cast.
			var elements = new SectionElementData[(int)configElements[elementIndex++]];

			for(var i = 0; i < elements.Length; i++)
			{
				elements[i] = GetSectionElement();
			}

			return elements;
		}

		private SectionElementData GetSectionElement()
		{
			var element =  new SectionElementData();

			// A flag is true only when the value equals exactly 1.
			element.IsAxle = configElements[elementIndex++] == 1;
			// C# evaluates arguments left to right, so x is read before y, matching the writer.
			element.LocalPosition = new Vector2(configElements[elementIndex++], configElements[elementIndex++]);
			element.MoveType = (MovementType)configElements[elementIndex++];

			switch(element.MoveType)
			{
			case MovementType.Linear:

				element.LinearData = GetSectionLinearMove();
				break;

			case MovementType.Circle:

				element.CircleData = GetSectionCircleMove();
				break;
			}

			element.Components = new IElementComponent[(int)configElements[elementIndex++]];

			for (var i = 0; i < element.Components.Length; i++)
			{
				element.Components[i] = GetSectionComponent();
			}

			return element;
		}

		private LinearMovementData GetSectionLinearMove()
		{
			// Object initializer members are assigned in the order written, which matches
			// GetConfigLinearMove.
			return new LinearMovementData()
			{
				StartPoint = new Vector2(configElements[elementIndex++], configElements[elementIndex++]),
				EndPoint = new Vector2(configElements[elementIndex++], configElements[elementIndex++]),
                Speed = configElements[elementIndex++],
				LoopType = (MovementLoopType)configElements[elementIndex++]
			};
		}

		private CircleMovementData GetSectionCircleMove()
		{
			return new CircleMovementData()
			{
				FixedPoint = new Vector2(configElements[elementIndex++], configElements[elementIndex++]),
                Speed = configElements[elementIndex++],
				IsClockwise = configElements[elementIndex++] == 1,
				LoopType = (MovementLoopType)configElements[elementIndex++]
			};
		}

		private IElementComponent GetSectionComponent()
		{
			// The type is read first but only used after the common fields and movement block have
			// been consumed.
			var type = (ElementComponentType)configElements[elementIndex++];

			var commonData = new ComponentCommonData();

			commonData.LocalPosition = new Vector2(configElements[elementIndex++], configElements[elementIndex++]);
			commonData.LocalRotation = configElements[elementIndex++];
			commonData.IsMirrorRotate = configElements[elementIndex++] == 1;
			commonData.OrderInLayer = (int)configElements[elementIndex++];

			commonData.PhysicType = (ComponentPhysicType)configElements[elementIndex++];

			switch(commonData.PhysicType)
			{
			case ComponentPhysicType.Physic:
			case ComponentPhysicType.UseGravity:

				commonData.Mass = configElements[elementIndex++];
				break;
			}

			switch(commonData.PhysicType)
			{
			case ComponentPhysicType.Collidable:
			case ComponentPhysicType.Physic:
			case ComponentPhysicType.UseGravity:
				
				commonData.Friction = configElements[elementIndex++];
				break;
			}

			commonData.MoveType = (MovementType)configElements[elementIndex++];

			switch(commonData.MoveType)
			{
			case MovementType.Linear:

				commonData.LinearData = GetSectionLinearMove();
				break;

			case MovementType.Circle:

				commonData.CircleData = GetSectionCircleMove();
				break;
			}

			// An unmatched type returns null. The cursor has still moved past the common fields,
			// and such a type was written with no extra fields, so later components stay aligned.
			switch(type)
			{
			case ElementComponentType.Hero:

				return new SectionHeroData()
				{
					CommonData = commonData,
					Scale = configElements[elementIndex++],
					HeroType = (SectionHeroType)configElements[elementIndex++],
					RespondRadius = configElements[elementIndex++],
					MagnetismRate = configElements[elementIndex++]
				};

			case ElementComponentType.FlatBlock:

				return new FlatBlockData()
				{
					CommonData = commonData,
					Width = configElements[elementIndex++],
					Height = configElements[elementIndex++],
					FlatType = (FlatBlockType)configElements[elementIndex++]
				};

			case ElementComponentType.LinearBlock:

				return new LinearBlockData()
				{
					CommonData = commonData,
					Length = configElements[elementIndex++],
					LinearType = (LinearBlockType)configElements[elementIndex++]
				};
				
			case ElementComponentType.IronBar:

				return new IronBarData()
				{
					CommonData = commonData,
					Length = configElements[elementIndex++],
					RespondRadius = configElements[elementIndex++],
					MagnetismRate = configElements[elementIndex++]
				};

			case ElementComponentType.Trap:

				return new TrapData()
				{
					CommonData = commonData,
					Length = configElements[elementIndex++],
					TrapType = (SectionTrapType)configElements[elementIndex++]
				};

			case ElementComponentType.EndPoint:

				return new EndPointData()
				{
					CommonData = commonData,
					Length = configElements[elementIndex++],
					ColorType = (EndPointColorType)configElements[elementIndex++],
					StoneType = (EndPointStoneType)configElements[elementIndex++]
				};
			default:

				return null;
			}
		}

		private ISectionArea[] GetSectionAreas()
		{
			var areas = new ISectionArea[(int)configAreas[areaIndex++]];

			for(var i = 0; i < areas.Length; i++)
			{
				areas[i] = GetSectionArea();
			}

			return areas;
		}

		private ISectionArea GetSectionArea()
		{
			// Reads type, x, y; only Magnetism consumes one more value (the radius).
			var type = (SectionAreaType)configAreas[areaIndex++];

			var commonData = new SectionAreaCommonData();
			commonData.LocalPosition = new Vector2(configAreas[areaIndex++], configAreas[areaIndex++]);

			switch(type)
			{
			case SectionAreaType.MagnetismEffectivity:

				var magnetismArea = new MagnetismAreaData();
				magnetismArea.AreaCommonData = commonData;
				magnetismArea.Radius = configAreas[areaIndex++];

				return magnetismArea;
			}

			// Other area types return null after three values, matching the writer, which adds
			// nothing for them.
			return null;
		}

		#endregion

	}
}
