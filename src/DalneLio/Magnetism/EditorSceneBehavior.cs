/*
 * Reads the saved section number from PlayerPrefs (100 if none is stored), builds that section
 * under RootTransform, waits the combined fade-out and fade-in time, then reports the Battle scene
 * as reached.
 */
using UnityEngine;
using System.Collections;

namespace DalneLio.Magnetism{
	public class EditorSceneBehavior : MonoBehaviour {
		public const string CURRENT_SECTION_KEY = "CURRENT_SECTION_KEY";

		public Transform RootTransform;
		// Use this for initialization
		IEnumerator Start () {
			int section = PlayerPrefs.GetInt(CURRENT_SECTION_KEY,100);
			Battle.BattleManager.Instance.CreateSection(section,RootTransform,false);

			yield return CoroutineUtil.WaitForRealSeconds(GameSceneManager.Instance.FadeOutTime + GameSceneManager.Instance.FadeInTime);

			Battle.BattleController.Instance.OnSceneTransed(GameScene.Battle);
		}
	}
}
