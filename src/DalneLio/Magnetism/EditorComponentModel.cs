/*
 * Holds one editor palette entry: an icon path, the behaviour type to attach, and nullable
 * per-kind enum fields. Section loading matches saved pieces against these fields to pick an icon.
 */
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism {
	public struct EditorComponentModel {
		public string IconString;
		public System.Type BehaviorType;
		public EditorEndPointColorType? EndPointColorType;
		public EndPointStoneType? EndPointStoneType;
		public FlatBlockType? FlatBlockType;
		public LinearBlockType? LinearBlockType;
		public SectionHeroType? SectionHeroType;
		public SectionTrapType? SectionTrapType;
		public ElementComponentType? ComponentType;
		public ComponentPhysicType? PhysicType;
		public int MapIndex;

		/// <summary>
		/// Leaves every kind field null but sets PhysicType to Collidable, which a default struct
		/// would leave null.
		/// </summary>
		public EditorComponentModel( int num = 0 ) {
			IconString = string.Empty;
			BehaviorType = null;
			EndPointColorType = null;
			EndPointStoneType = null;
			FlatBlockType = null;
			LinearBlockType = null;
			SectionHeroType = null;
			SectionTrapType = null;
			ComponentType = null;
			PhysicType = ComponentPhysicType.Collidable;
			MapIndex = 0;
		}
	}
}
