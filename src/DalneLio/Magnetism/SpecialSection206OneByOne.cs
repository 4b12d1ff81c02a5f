/*
 * Releases three heroes one after another. Awake zeroes gravity on every child rigidbody and
 * records a spawn position. Start waits half a second and then calls ReleaseHero. Every 2.5
 * seconds, ReleaseHero moves the next body to that spot and restores its gravity.
 */
using UnityEngine;
using System.Collections;

namespace DalneLio.Magnetism 
{
	public class SpecialSection206OneByOne : MonoBehaviour
	{
		const int heroCount = 3;
		
		float releaseInterval = 2.5f;
		
		int heroIndex;
		Rigidbody2D[] herosBody;
		float originGravity;
		Vector3 originPos;
		
		void Awake()
		{
			herosBody = transform.GetComponentsInChildren<Rigidbody2D>();
			for(int i=0; i<herosBody.Length; i++)
			{
				// This runs for every body after the i == 0 branch, so originGravity ends up as
				// the last body's gravity scale.
				originGravity = herosBody[i].gravityScale;
				if(i == 0)
				{
					originGravity = herosBody[i].gravityScale;
					originPos = herosBody[i].transform.position*SizeAdapter.GetAdaptRate();
				}
				herosBody[i].gravityScale = 0;
			}
		}

		IEnumerator Start () {
			yield return new WaitForSeconds(0.5f);
			ReleaseHero();
		} 
		
		public void SetGravityZero () {
			for(int i=0; i<herosBody.Length; i++)
			{
				herosBody[i].gravityScale = 0;
				herosBody[i].velocity = Vector3.zero;
			}
		} 
		
		public void ReleaseHero()
		{
			heroIndex = 0;
			// Cancelling first lets ReleaseHero restart the sequence from the first hero without
			// stacking a second repeat.
			CancelInvoke("IvReleaseHero");
			InvokeRepeating("IvReleaseHero", 0.1f, releaseInterval);
		}
		
		void IvReleaseHero()
		{
			// Assumes there are at least three child rigidbodies. After the third release, the
			// next tick stops the repeat.
			if(heroIndex < heroCount)
			{
				herosBody[heroIndex].transform.position = originPos;
				herosBody[heroIndex].gravityScale = originGravity;
				heroIndex++;
			}
			else
			{
				CancelInvoke("IvReleaseHero");
			}
		}
	}
}
