/*
 * Queues asset-load requests and runs them strictly one after another through a DJAssetManager.
 * LoadObject enqueues a closure and starts CoCheckShouldStart once, which waits frame by frame
 * until the queue stops growing and then calls LoadAll. LoadAll sets the DJAssetManager statics
 * and fetches DefaultAssetManager, and its InitBlock starts CoLoadOneByOne. Each dequeued action
 * runs LoadObj, which loads, hands the asset to the caller's callback and then schedules the next
 * dequeue. When the queue is empty, ClearManager resets the state and destroys the manager's
 * GameObject. LoadTarget and OnGUI form a six-item timing test, and the last three methods expose
 * DJAssetCache.BundleCache.
 */
using System.Collections;
using System.Collections.Generic;
using DalneLio.Magnetism;
using BraraLio;
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class AssetLoadManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it refers to the most recently awakened instance.
        /// </summary>
        public static AssetLoadManager Instance;

        /// <summary>
        /// Pending loads; each closure calls StartLoad only when it is dequeued.
        /// </summary>
        Queue<System.Action> loadQueue;
        DJAssetManager assetManager;
        /// <summary>
        /// Stays true from the first LoadObject until ClearManager, so a batch starts up only once
        /// however many requests arrive.
        /// </summary>
        bool isChecking = false;    //是否在检查 开始下载

        /// <summary>
        /// Queue size seen at the previous frame's check, used to tell whether requests are still
        /// arriving.
        /// </summary>
        int preActionNum = 0;

        void Awake()
        {
            Instance = this;
            loadQueue = new Queue<System.Action>();
        }

        /// <summary>
        /// The callback is invoked with the result of GetAsset after the async load, and only if it
        /// is non-null.
        /// </summary>
        public void LoadObject<T>(string objPath, string objName, System.Action<T> setObjNotNullReturn) where T : Object
        {
            loadQueue.Enqueue(() => {
                StartLoad<T>(objPath, objName, setObjNotNullReturn);
            });

            if (!isChecking)
            {
                isChecking = true;
                StartCoroutine(CoCheckShouldStart());
            }
        }

        /// <summary>
        /// Example: three requests in one frame; next frame 0 &lt; 3, so preActionNum becomes 3 and
        /// the check repeats; a frame later 3 &lt; 3 fails and LoadAll runs. Even a single request
        /// waits two frames.
        /// </summary>
        IEnumerator CoCheckShouldStart()
        {
            yield return null;
            if (preActionNum < loadQueue.Count)
            {
                preActionNum = loadQueue.Count;
                StartCoroutine(CoCheckShouldStart());
            }
            else
                LoadAll();
        }

        void StartLoad<T>(string objPath, string objName, System.Action<T> setObjNotNullReturn) where T : Object
        {
            string[] pathArray = objPath.Split('/');

            StartCoroutine(LoadObj(objPath.ToLower(), objName, setObjNotNullReturn));
        }

        /// <summary>
        /// Receives the lowercased path as the bundle name. Because it starts CoLoadOneByOne only
        /// after its own load finishes, at most one load is in flight.
        /// </summary>
        protected IEnumerator LoadObj<T>(string assetBundleName, string objName, System.Action<T> ac) where T : Object
        {
            IEnumerator c = assetManager.LoadAssetAsync(assetBundleName, objName, typeof(T));
            yield return StartCoroutine(c);

            if (ac != null)
            {
                T go = assetManager.GetAsset<T>(assetBundleName, objName);
                ac(go);
            }

            StartCoroutine(CoLoadOneByOne());
        }

        /// <summary>
        /// If InitBlock is called with a value that tests false, CoLoadOneByOne never starts and
        /// the queue stays pending.
        /// </summary>
        void LoadAll()
        {
            DJAssetManager.URI = Tags.assetOnlineURI;
            DJAssetManager.ManifestName = "iOS";

            DJAssetManager.InitBlock = (bundleObj) =>
            {
                if (bundleObj)
                    StartCoroutine(CoLoadOneByOne());
            };

            assetManager = DJAssetManager.DefaultAssetManager;
        }

        /// <summary>
        /// Waits one frame, then runs one queued action. An empty queue ends the batch.
        /// </summary>
        IEnumerator CoLoadOneByOne()
        {
            yield return null;
            if (loadQueue.Count > 0)
            {
                System.Action ac = loadQueue.Dequeue();
                ac();
            }
            else
            {
                ClearManager();
            }
        }

        /// <summary>
        /// After this reset, the next LoadObject starts a fresh batch, and LoadAll fetches
        /// DefaultAssetManager again.
        /// </summary>
        void ClearManager()
        {
            isChecking = false;
            loadQueue.Clear();
            preActionNum = 0;
            Destroy(assetManager.gameObject);
        }


        /// <summary>
        /// for test
        /// </summary>
        public void LoadTarget()
        {
            // Replaces any pending requests and calls LoadAll directly, bypassing
            // CoCheckShouldStart, so isChecking is left unchanged.
            if (loadQueue.Count > 0)
                loadQueue.Clear();

            loadQueue.Enqueue(() => {
                StartLoad<GameObject>("newprefabs/maps.prefab", "UIMap_Day_7", (obj) => { loadedNum++; });
            });

            loadQueue.Enqueue(() => {
                StartLoad<GameObject>("newprefabs/seciton3.prefab", "ThreeIronBar", (obj) => { loadedNum++; });
            });

            loadQueue.Enqueue(() => {
                StartLoad<GameObject>("newprefabs/seciton4.prefab", "FourIronBar", (obj) => { loadedNum++; });
            });

            loadQueue.Enqueue(() => {
                StartLoad<GameObject>("newprefabs/seciton5.prefab", "FiveIronBar", (obj) => { loadedNum++; });
            });

            loadQueue.Enqueue(() => {
                StartLoad<GameObject>("newprefabs/seciton6.prefab", "SixIronBar", (obj) => { loadedNum++; });
            });

            loadQueue.Enqueue(() => {
                StartLoad<GameObject>("newprefabs/seciton7.prefab", "SevenIronBar", (obj) => { loadedNum++; });
            });

            Debug.Log(loadQueue.Count);
            // Holds the start time until OnGUI turns it into the total duration.
            timeFlag = Time.time;
            LoadAll();
        }

        int loadedNum;
        float timeFlag;
        bool showTime = true;

        /// <summary>
        /// While showTime is true, the label shows the running time, Time.time - timeFlag. When
        /// loadedNum reaches 6, timeFlag is frozen as the total: a start at 2.0 and completion at
        /// 5.5 leaves 3.5 shown.
        /// </summary>
        void OnGUI()
        {
            GUILayout.Label("\n\n\n\n\n\n");
            if (GUILayout.Button("lllllloadalllllll"))
            {
                LoadTarget();
            }
            GUILayout.Label("load percent:" + loadedNum + "/" + 6);

            if (loadedNum == 6 && showTime)
            {
                showTime = false;
                timeFlag = Time.time - timeFlag;
            }

            if (timeFlag != 0)
            {
                if (showTime)
                {
                    GUILayout.Label((Time.time - timeFlag).ToString());
                }
                else
                {
                    GUILayout.Label(timeFlag.ToString());
                }
            }
        }

        /// <summary>
        /// Copies the cache values in dictionary enumeration order.
        /// </summary>
        public DJAssetBundle[] GetAllBundleCacheValue()
        {
            DJAssetBundle[] values = new DJAssetBundle[DJAssetCache.BundleCache.Count];
            int index = 0;
            foreach (KeyValuePair<string, DJAssetBundle> keyvalue in DJAssetCache.BundleCache)
            {
                values[index] = keyvalue.Value;
                index += 1;
            }
            return values;
        }

        /// <summary>
        /// Same enumeration as GetAllBundleCacheValue, so indexes match if the cache is unchanged
        /// between the two calls.
        /// </summary>
        public string[] GetAllBundleCacheKey()
        {
            string[] values = new string[DJAssetCache.BundleCache.Count];
            int index = 0;
            foreach (KeyValuePair<string, DJAssetBundle> keyvalue in DJAssetCache.BundleCache)
            {
                values[index] = keyvalue.Key;
                index += 1;
            }
            return values;
        }

        /// <summary>
        /// Returns the live cache dictionary itself, so changes made by the caller affect the
        /// cache.
        /// </summary>
        public Dictionary<string, DJAssetBundle> GetAllBundleCacheWithDic()
        {
            return DJAssetCache.BundleCache;
        }
    }
}
