/*
 * Editor behaviour for a trap whose length is kept as the object's X scale. InitComponentData
 * stores the type and length, Start applies the length to local X once initialised, and
 * GetComponentData reads it back from that scale.
 */
using DalneLio.Magnetism.Battle;
using UnityEngine;

namespace DalneLio.Magnetism {
	[ExecuteInEditMode]
	public class EditorTrapBehavior : EditorCommonDataBehavior {

		public SectionTrapType 陷阱类型;

		[HideInInspector]
		public float scalex = 1f;

		public override void Start( ) {
			base.Start();
			if (!IsInit) {
				return;
			}
			transform.localScale = new Vector3(scalex, 1, 1);
		}

		public override IElementComponent GetComponentData( ) {
			return new TrapData() {
				CommonData = GetComponentCommonData(),
				Length = GetCorrectFloat(transform.localScale.x, 2),
				TrapType = 陷阱类型
			};
		}


		public override void InitTypeData( EditorComponentModel model ) {
			base.InitTypeData(model);
			// A null SectionTrapType converts to trap value 0.
			陷阱类型 = (SectionTrapType)System.Convert.ToInt32(model.SectionTrapType);
		}

		public override void InitComponentData( IElementComponent idata ) {
			base.InitComponentData(idata);
			var data = (TrapData)idata;
			陷阱类型 = data.TrapType;
			scalex = data.Length;
		}
	}
}
