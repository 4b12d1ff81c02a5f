/*
 * Keeps the particle system's emission off from Awake until the end of the frame in which Start
 * runs, then turns it on.
 */
using UnityEngine;
using System.Collections;

namespace DalneLio.Magnetism
{
	public class LogoParticleView : MonoBehaviour {
		public ParticleSystem ps;
		
		private void Awake()
		{
			ps.enableEmission = false;
		}
		
		private void Start()
		{
			StartCoroutine(CoEmission());
		}
		
		private IEnumerator CoEmission()
		{
			yield return new WaitForEndOfFrame();
			
			ps.enableEmission = true;
		}
	}
}
