/*
 * Editor behaviour for a one-dimensional block whose length is stored as the GameObject's scale
 * along one axis. InitComponentData stores the type and length, Start then stretches the object,
 * and GetComponentData reads the length back from that same axis.
 */
using DalneLio.Magnetism.Battle;
using UnityEngine;

namespace DalneLio.Magnetism {
	[ExecuteInEditMode]
	public class EditorLinearBlockBehavior : EditorCommonDataBehavior {
		public LinearBlockType 一维障碍类型;

		/// <summary>
		/// Only carries the loaded length to Start; saving reads the scale instead.
		/// </summary>
		[HideInInspector]
		public float Lenght = 1f;

		public override void Start( ) {
			base.Start();
			if (!IsInit) {
				return;
			}
			// BarWood, OneDecoration1, OneDecoration2 and OneStick1 stretch along local Y, and all
			// others along X; for example, length 3 on BarWood gives scale (1, 3, 1).
			switch (一维障碍类型) {
			case LinearBlockType.BarWood:
			case LinearBlockType.OneDecoration1:
			case LinearBlockType.OneDecoration2:
			case LinearBlockType.OneStick1:
				transform.localScale = new Vector3(1, Lenght, 1);
				break;
			default:
				transform.localScale = new Vector3(Lenght, 1, 1);
				break;
			}
		}

		public override IElementComponent GetComponentData( ) {
			var data = new LinearBlockData() {
				CommonData = GetComponentCommonData(),
				LinearType = 一维障碍类型,
				Length = GetCorrectFloat(transform.localScale.x, 2)
			};
			switch (data.LinearType) {
			case LinearBlockType.BarWood:
			case LinearBlockType.OneDecoration1:
			case LinearBlockType.OneDecoration2:
			case LinearBlockType.OneStick1:
				data.Length = GetCorrectFloat(transform.localScale.y, 2);
				break;
			default:
				data.Length = GetCorrectFloat(transform.localScale.x, 2);
				break;
			}
			return data;
		}

		public override void InitTypeData( EditorComponentModel model ) {
			base.InitTypeData(model);
			// Convert.ToInt32 turns a null LinearBlockType into 0, so that enum value is used.
			一维障碍类型 = (LinearBlockType)System.Convert.ToInt32(model.LinearBlockType);
		}

		public override void InitComponentData( IElementComponent idata ) {
			base.InitComponentData(idata);
			var data = (LinearBlockData)idata;
			一维障碍类型 = data.LinearType;
			Lenght = data.Length;
		}
	}
}
