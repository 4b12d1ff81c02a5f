/*
 * Kills a SectionHero that stays in contact with this trap, whether the contact comes as a trigger
 * or as a solid collision. A trap with no children is a boundary trap that always kills. Otherwise
 * its first child is an ice cover, and the invincibility signal shows that cover and makes the
 * collider solid. Kills by these traps also need HeroSkillCtr's TrapEffective flag.
 */
using UnityEngine;
using DG.Tweening;


namespace DalneLio.Magnetism.Battle
{
    public class SectionTrap : MonoBehaviour
    {
		private GameObject iceCover;
		private bool isBoundaryTrap;
    	private BoxCollider2D collider;

        public void Awake()
        {
			//如果有孩子，非边界
			if (transform.childCount>0)
			{
				isBoundaryTrap = false;
				iceCover = transform.GetChild(0).gameObject;
			}
			else
			{
				isBoundaryTrap = true;
			}
			
			collider = gameObject.GetComponent<BoxCollider2D>();
		}

		public void OnEnable()
		{
			SignalManager.InvincibleSignal.AddListener(Invincible);

		}

		public void OnDisable()
		{
			SignalManager.InvincibleSignal.RemoveListener(Invincible);
		}

        /// <summary>
        /// OnCollisionEnter2D开启isTrigger无效，会变成OnTriggerEnter2D
        /// </summary>
        /// <param name="coll"></param>
        public void OnTriggerStay2D(Collider2D coll)
        {
			// Boundary traps skip the TrapEffective check, so they kill even while interior traps
			// are switched off.
			if (!isBoundaryTrap && !HeroSkillCtr.Instance.TrapEffective)return;

            var hero = coll.GetComponent<SectionHero>();
            if (hero == null) return;
            HeroDie(hero);
            if (!isBoundaryTrap)
                SectionHero.IsDieOfTrap = true;
        }

        /// <summary>
        /// Needed alongside the trigger handler because Invincible(true) makes the collider solid,
        /// and contact then arrives here instead.
        /// </summary>
        public void OnCollisionStay2D(Collision2D coll)
        {
			if (!isBoundaryTrap && !HeroSkillCtr.Instance.TrapEffective)return;

            var hero = coll.gameObject.GetComponent<SectionHero>();
            if (hero == null) return;
            HeroDie(hero);
            if (!isBoundaryTrap)
                SectionHero.IsDieOfTrap = true;
        }

        private void HeroDie(SectionHero hero)
        {
            if (hero != null)
                hero.SetHeroDie();
        }

		/// <summary>
		/// 陷阱变平
		/// </summary>
		void Invincible(bool effect)
		{
			// Boundary traps have no ice cover, so iceCover is unset for them.
			if (isBoundaryTrap)return ;

			if (effect)
			{
				collider.isTrigger = false;
				iceCover.SetActive(true);

			}
			else
			{
				collider.isTrigger = true;
				iceCover.SetActive(false);

			}
				
		}
    }
}
