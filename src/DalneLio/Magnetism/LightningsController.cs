/*
 * Lazily created singleton that keeps one lightning effect per hero and finger. InitLightnings
 * must run first: it takes the heroes from ElementInfoBufferManager, gives each hero's GameObject
 * an empty map from finger index to LightningScript, and marks the controller initialised. Each
 * spawn then adds, for every hero, a new lightning parented to that hero and keyed by the
 * gesture's finger index.
 */
using DalneLio.Magnetism.Battle;
using System.Collections.Generic;
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class LightningsController
    {
        #region 单例
        private static LightningsController instance = null;
        public static LightningsController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LightningsController();
                }
                return instance;
            }
        }
        #endregion
        
        #region 成员
        private bool isInited;
        public bool IsInited
        {
            get { return isInited; }
            set { isInited = value; }
        }

        private const string lightningName = "Common/Lightning";
        private GameObject LightningPref;

        public Dictionary<GameObject, Dictionary<int, LightningScript>> HeroSLightningS;
        #endregion

        /// <summary>
        /// Static, so it outlives ClearLightnings and HideAllLightning can still reach the root.
        /// </summary>
        private static GameObject nativeRoot;

        public void InitLightnings()
        {
            HeroSLightningS = new Dictionary<GameObject, Dictionary<int, LightningScript>>();

            nativeRoot = GameObject.Find("NativeRoot");

            sectionHeros = ElementInfoBufferManager.Instance.sectionHeroS;
            for (int i = 0; i < sectionHeros.Length; i++)
            {
                HeroSLightningS.Add(sectionHeros[i].gameObject, new Dictionary<int, LightningScript>());
            }
            IsInited = true;
        }

        private SectionHero[] sectionHeros;
        /// <summary>
        /// 生成新的电弧
        /// </summary>
        /// <param name="gesture"></param>
        public void SpawnAGroupLightning(Gesture gesture)
        {
            SpawnNewLightnings(gesture);
        }

        private void SpawnNewLightnings(Gesture gesture)
        {
            for (int i = 0; i < sectionHeros.Length; i++)
            {
                if (LightningPref == null)
                {
                    LightningPref = Resources.Load<GameObject>(lightningName);
                }
                GameObject newLightning = Object.Instantiate(LightningPref);

                newLightning.transform.SetParent(sectionHeros[i].transform);
                newLightning.GetComponent<LightningScript>().InitLightning(sectionHeros[i].SelfHeroType);

                // Dictionary.Add throws ArgumentException if this finger index is already stored
                // for the hero.
                HeroSLightningS[sectionHeros[i].gameObject].Add(gesture.fingerIndex, newLightning.GetComponent<LightningScript>());
            }
        }

        public void ClearLightnings()
        {

            // Only drops the singleton. The next Instance access builds a new controller with
            // IsInited false and no dictionaries, and no objects are destroyed.
            instance = null;
        }

        public void HideAllLightning()
        {
            if (nativeRoot == null)
            {
                return;
            }

            // Without includeInactive, GetComponentsInChildren finds only active lightnings under
            // the root.
            LightningScript[] sls = nativeRoot.GetComponentsInChildren<LightningScript>();
            for (int j = 0; j < sls.Length; j++)
            {
                sls[j].Hide(null);
            }
        }

        public void DestroyAllLightning()
        {
            if (HeroSLightningS == null)
            {
                return;
            }
            foreach (var item in HeroSLightningS)
            {
                foreach (var item2 in item.Value)
                {
                    // Destroys the effect objects but leaves their entries in the dictionaries.
                    Object.Destroy(item2.Value.gameObject);
                }
            }
        }

    }
}
