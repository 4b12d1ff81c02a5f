/*
 * Editor behaviour for one section element: it carries the element's position, pivot flag and
 * optional linear or circular movement settings, and owns a child object for each piece it
 * contains. InitElementData fills the fields from saved SectionElementData and builds one child
 * per saved piece, choosing each child's behaviour type and icon; Start then restores the local
 * position. GetSectionElementData goes the other way, writing the fields and the data of every
 * EditorCommonDataBehavior below it into a new SectionElementData. Gizmos show the movement path
 * or centre and the element's own position.
 */
using System.Collections.Generic;
using DalneLio.Magnetism.Battle;
using UnityEngine;

namespace DalneLio.Magnetism {
	[ExecuteInEditMode]
	public class EditorSectionElementBehavior : MonoBehaviour {

		public Vector3 localPos;
		public bool 是否是轴点;
		public EditorMovementType 运动类型;

		//线性运动
		public Vector2 运动的起点;
		public Vector2 运动的终点;
		public float 线性运动速度;
		public EditorMovementLoopType 线性循环类型;

		//绕圈运动
		public Vector2 环绕点;
		public float 线圈运动速度;
		public bool 是否是顺时针运动;
		public EditorMovementLoopType 线圈循环类型;

		/// <summary>
		/// Set only by InitElementData; without it, Start leaves a hand-placed object where it is
		/// instead of moving it to localPos.
		/// </summary>
		protected bool IsInit;

		public void Start( ) {
			if (!IsInit) {
				return;
			}
			transform.localPosition = localPos;
		}

		public SectionElementData GetSectionElementData( ) {
			var data = new SectionElementData();
			data.LocalPosition = transform.localPosition;
			data.IsAxle = 是否是轴点;
			// The editor and runtime enums are cast by number, so their values must line up. Only
			// the block for the chosen movement kind is filled, and the other keeps its default.
			data.MoveType = (MovementType)运动类型;
			if (data.MoveType == MovementType.Linear) {
				data.LinearData = new LinearMovementData() {
					StartPoint = 运动的起点,
					EndPoint = 运动的终点,
					Speed = 线性运动速度,
					LoopType = (MovementLoopType)线性循环类型
				};
			}
			else if (data.MoveType == MovementType.Circle) {
				data.CircleData = new CircleMovementData() {
					FixedPoint = 环绕点,
					Speed = 线圈运动速度,
					IsClockwise = 是否是顺时针运动,
					LoopType = (MovementLoopType)线圈循环类型
				};
			}
			var componentList = new List<IElementComponent>();
			// Unity's GetComponentsInChildren also returns a component on this object itself and
			// skips inactive children by default, so disabled pieces are not saved.
			var behaviorList = GetComponentsInChildren<EditorCommonDataBehavior>();
			for (int i = 0; i < behaviorList.Length; i++) {
				componentList.Add(behaviorList[i].GetComponentData());
			}
			data.Components = componentList.ToArray();
			return data;
		}

		public void InitElementData( SectionElementData data, List<EditorComponentModel> list ) {
			IsInit = true;
			localPos = data.LocalPosition;
			是否是轴点 = data.IsAxle;
			运动类型 = (EditorMovementType)data.MoveType;
			// Both movement blocks are copied whatever MoveType says, so switching the type in the
			// Inspector keeps the earlier values.
			运动的起点 = data.LinearData.StartPoint;
			运动的终点 = data.LinearData.EndPoint;
			线性运动速度 = data.LinearData.Speed;
			线性循环类型 = (EditorMovementLoopType)data.LinearData.LoopType;
			环绕点 = data.CircleData.FixedPoint;
			线圈运动速度 = data.CircleData.Speed;
			是否是顺时针运动 = data.CircleData.IsClockwise;
			线圈循环类型 = (EditorMovementLoopType)data.CircleData.LoopType;
			CreateChildren(data, list);
		}

		private void CreateChildren( SectionElementData data, List<EditorComponentModel> list ) {
			// For each saved piece, the list of palette models supplies the icon: the first entry
			// whose matching kind field equals the piece's type wins, and with no match the icon
			// stays empty. Heroes use fixed texture paths instead, and IronBar matches on
			// ComponentType alone.
			foreach (var item in data.Components) {
				string icon = string.Empty;
				System.Type type = typeof(EditorCommonDataBehavior);
				switch (item.ComponentType) {
				case ElementComponentType.Hero:
					type = typeof(EditorHeroBehavior);
					var hero = (SectionHeroData)item;
					switch (hero.HeroType) {
					case SectionHeroType.BlueCircle:
						icon = "Assets/Textures/SectionCommon/blue_circle_section.png";
						break;
					case SectionHeroType.BlueCube:
						icon = "Assets/Textures/SectionCommon/blue_cube_section.png";
						break;
					case SectionHeroType.RedCircle:
						icon = "Assets/Textures/SectionCommon/red_circle_section.png";
						break;
					case SectionHeroType.RedCube:
						icon = "Assets/Textures/SectionCommon/red_cube_section.png";
						break;
					default:
						break;
					}
					break;
				case ElementComponentType.FlatBlock:
					type = typeof(EditorFlatBlockBehavior);
					var flat = (FlatBlockData)item;
					for (int i = 0; i < list.Count; i++) {
						if (flat.FlatType == list[i].FlatBlockType) {
							icon = list[i].IconString;
							break;
						}
					}
					break;
				case ElementComponentType.LinearBlock:
					type = typeof(EditorLinearBlockBehavior);
					var linear = (LinearBlockData)item;
					for (int i = 0; i < list.Count; i++) {
						if (linear.LinearType == list[i].LinearBlockType) {
							icon = list[i].IconString;
							break;
						}
					}
					break;
				case ElementComponentType.IronBar:
					type = typeof(EditorIronBarBehavior);
					for (int i = 0; i < list.Count; i++) {
						if (list[i].ComponentType == ElementComponentType.IronBar) {
							icon = list[i].IconString;
							break;
						}
					}
					break;
				case ElementComponentType.Trap:
					type = typeof(EditorTrapBehavior);
					var trap = (TrapData)item;
					for (int i = 0; i < list.Count; i++) {
						if (trap.TrapType == list[i].SectionTrapType) {
							icon = list[i].IconString;
							break;
						}
					}
					break;
				case ElementComponentType.EndPoint:
					type = typeof(EditorEndPointBehavior);
					var point = (EndPointData)item;
					for (int i = 0; i < list.Count; i++) {
						if (point.StoneType == list[i].EndPointStoneType) {
							icon = list[i].IconString;
							break;
						}
					}
					break;
				default:
					break;
				}
				// The piece's object is named after its icon. A hero keeps its sprite on a child
				// named Hero; every other piece carries it on itself.
				var child = new GameObject(System.IO.Path.GetFileNameWithoutExtension(icon));
				// Passing false keeps the new child's local position, rotation and scale at
				// identity under this element instead of preserving its world placement.
				child.transform.SetParent(transform, false);
				var sprite = child;
				if (item.ComponentType == ElementComponentType.Hero) {
					sprite = new GameObject("Hero");
					sprite.transform.SetParent(child.transform, false);
				}
				sprite.AddComponent<SpriteRenderer>();
				((EditorCommonDataBehavior)child.AddComponent(type)).InitComponentData(item);
			}
		}
		private void OnDrawGizmos( ) {
			// Movement points are drawn as world coordinates, not relative to this element.
			if (运动类型 == EditorMovementType.线性) {
				Gizmos.DrawLine(运动的起点, 运动的终点);
			} else if (运动类型 == EditorMovementType.绕圈) {
				Gizmos.color = Color.red;
				Gizmos.DrawSphere(new Vector3(环绕点.x, 环绕点.y, 0), 0.1f);
			}
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(transform.position, 0.1f);
		}
	}
}
