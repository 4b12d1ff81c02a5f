/*
 * Drives a level's end point: it stores the end colour and stone type, loads a coloured flag
 * prefab and places it on the stone, and passes both types to the EndCollision among its children.
 * Flags come from Resources for maps below Tags.loadOnlineFromMapID and from the per-map asset
 * bundle otherwise. Both routes share the same placement arithmetic and then call InitEndStoneFX.
 * In night mode a point-light prefab is attached on Awake, and a glow effect of the end's colour
 * is spawned at the flag.
 */
using System.Collections;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    public class SectionEnd : MonoBehaviour
    {
        /// <summary>
        /// Resources paths of the night-mode glow effects, one per end colour.
        /// </summary>
        private const string endStoneBlueFXName = "Common/FX_endlight_blue";
        private const string endStoneRedFXName = "Common/FX_endlight_red";

        /// <summary>
        /// In special sections, Awake passes these values to EndCollision as they stand on the
        /// object; InitSectionEnd overwrites them.
        /// </summary>
        public EndPointColorType endColorType;
        public EndPointStoneType endStoneType;

        /// <summary>
        /// Set once the flag prefab is instantiated. InitEndStoneFX reads its position, so it must
        /// run only after that.
        /// </summary>
        private GameObject flag;
        private GameObject endStoneBlueFXPref;
        private GameObject endStoneRedFXPref;

        void Awake()
        {
            StartCoroutine(CoLoadObject());
            // In special sections, EndCollision is initialised here from the serialized fields.
            if (BattleController.Instance.IsSpecialSection)
            {
                GetComponentInChildren<EndCollision>().InitEndCollision(endColorType, endStoneType);
            }
        }

        /// <summary>
        /// Night mode only: loads the shared point-light prefab asynchronously and centres it on
        /// the end stone.
        /// </summary>
        IEnumerator CoLoadObject()
        {
            if (BattleManager.Instance.CurrentPlayMode == PlayMode.Night)
            {
                ResourceRequest request = Resources.LoadAsync<GameObject>("Common/PointLights");
                yield return request;
                GameObject go = Instantiate(request.asset as GameObject);
                go.transform.SetParent(transform, false);
                go.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// 初始化关卡结束组件
        /// </summary>
        /// <param name="colorType">颜色类型</param>
        /// <param name="stoneType">材质类型</param>
        public void InitSectionEnd(EndPointColorType colorType, EndPointStoneType stoneType)
        {
            // Stored first because the flag loaders read endStoneType, and InitEndStoneFX reads
            // endColorType, after their asynchronous loads finish.
            endColorType = colorType;
            endStoneType = stoneType;
            switch (colorType)
            {
                case EndPointColorType.BlueEnd:
                    // The online path has the form "{elementOnlinePrefix}/{prefix}EndBlue";
                    // LoadFlagOnLine uses only the segment after the first slash.
                    if (BattleManager.Instance.CurrentMap >= Tags.loadOnlineFromMapID)
                    {
                        LoadFlagOnLine(string.Format("{0}/{1}EndBlue", Tags.elementOnlinePrefix, BattleManager.Instance.CurrentMapPrefabPrefix));
                    }
                    else
                    {
                        StartCoroutine(LoadFlag(string.Format("Map{0}/{1}EndBlue", BattleManager.Instance.CurrentMap, BattleManager.Instance.CurrentMapPrefabPrefix)));
                    }
                    break;
                case EndPointColorType.RedEnd:
                    if (BattleManager.Instance.CurrentMap >= Tags.loadOnlineFromMapID)
                    {
                        LoadFlagOnLine(string.Format("{0}/{1}EndRed", Tags.elementOnlinePrefix, BattleManager.Instance.CurrentMapPrefabPrefix));
                    }
                    else
                    {
                        StartCoroutine(LoadFlag(string.Format("Map{0}/{1}EndRed", BattleManager.Instance.CurrentMap, BattleManager.Instance.CurrentMapPrefabPrefix)));
                    }
                    break;
            }
            // EndCollision is initialised at once, without waiting for the flag. A colour other
            // than blue or red loads no flag but still reaches this call.
            GetComponentInChildren<EndCollision>().InitEndCollision(endColorType, stoneType);
        }

        IEnumerator LoadFlag(string path)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>(path);
            yield return request;
            flag = Instantiate(request.asset as GameObject);
            flag.transform.SetParent(transform, false);
            // Sprite bounds extents are half-sizes in the sprite's own units and ignore transform
            // scale.
            Vector3 flagExtents = flag.GetComponent<SpriteRenderer>().sprite.bounds.extents;
            Vector3 selfExtents = GetComponent<SpriteRenderer>().sprite.bounds.extents;
            Vector3 offSet = new Vector3();
            // A stick stone gets the flag turned 90° on its left, at flag half-height plus stone
            // half-width; for example, extents 0.5 and 0.2 give (-0.7, 0, 0). Other stones get the
            // flag upright on top, at the two half-heights added.
            switch (endStoneType)
            {
                case EndPointStoneType.Stick:
                    offSet = new Vector3(-flagExtents.y - selfExtents.x, 0, 0);
                    flag.transform.localEulerAngles = new Vector3(0, 0, 90);
                    // Inverting the parent scale cancels the stone's scaling. The axes are swapped
                    // because of the 90° turn, so parent scale (2,1) gives (1, 0.5) here and (0.5,
                    // 1) in the upright case.
                    flag.transform.localScale = new Vector3(1f / transform.localScale.y, 1f / transform.localScale.x, 1f);
                    break;
                default:
                    offSet = new Vector3(0f, flagExtents.y + selfExtents.y, 0f);
                    flag.transform.localEulerAngles = Vector3.zero;
                    flag.transform.localScale = new Vector3(1f / transform.localScale.x, 1f / transform.localScale.y, 1f);
                    break;
            }
            flag.transform.localPosition = offSet;
            InitEndStoneFX();
        }

        void LoadFlagOnLine(string path)
        {
            // Loads the flag from the current map's bundle by the name after the first slash; the
            // placement in the callback matches LoadFlag.
            AssetLoadManager.Instance.LoadObject<GameObject>("newprefabs/section" + BattleManager.Instance.CurrentMap + ".prefab",
                path.Split('/')[1],
                (pref) =>
                {
                    flag = Instantiate(pref);
                    flag.transform.SetParent(transform, false);
                    Vector3 flagExtents = flag.GetComponent<SpriteRenderer>().sprite.bounds.extents;
                    Vector3 selfExtents = GetComponent<SpriteRenderer>().sprite.bounds.extents;
                    Vector3 offSet = new Vector3();
                    switch (endStoneType)
                    {
                        case EndPointStoneType.Stick:
                            offSet = new Vector3(-flagExtents.y - selfExtents.x, 0, 0);
                            flag.transform.localEulerAngles = new Vector3(0, 0, 90);
                            flag.transform.localScale = new Vector3(1f / transform.localScale.y, 1f / transform.localScale.x, 1f);
                            break;
                        default:
                            offSet = new Vector3(0f, flagExtents.y + selfExtents.y, 0f);
                            flag.transform.localEulerAngles = Vector3.zero;
                            flag.transform.localScale = new Vector3(1f / transform.localScale.x, 1f / transform.localScale.y, 1f);
                            break;
                    }
                    flag.transform.localPosition = offSet;
                    InitEndStoneFX();
                });
        }

        private void InitEndStoneFX()
        {
            // Glow effects exist only in night mode.
            if (BattleManager.Instance.CurrentPlayMode != PlayMode.Night)
            {
                return;
            }
            // Both effect prefabs are loaded synchronously on each call, though only the one for
            // endColorType is instantiated.
            endStoneBlueFXPref = Resources.Load<GameObject>(endStoneBlueFXName);
            endStoneRedFXPref = Resources.Load<GameObject>(endStoneRedFXName);
            GameObject endStoneFX = null;
            switch (endColorType)
            {
                case EndPointColorType.BlueEnd:
                    // Spawned at the flag's world position with no rotation, then parented while
                    // keeping that world pose.
                    endStoneFX = Instantiate(endStoneBlueFXPref, flag.transform.position, Quaternion.identity);
                    break;
                case EndPointColorType.RedEnd:
                    endStoneFX = Instantiate(endStoneRedFXPref, flag.transform.position, Quaternion.identity);
                    break;
            }
            if (endStoneFX != null)
            {
                endStoneFX.transform.SetParent(transform);
            }

        }
    }
}
