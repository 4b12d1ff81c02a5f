/*
 * Guides the player into night mode in two stages. In a battle scene it looks for the restart and
 * go-on buttons and disables each one it finds. Once both are found, it shows the finger prefab
 * and listens for the map signal. On map 1 it masks touches and waits for a click on the mode
 * button and then on the night button. It then records the guide as done in PlayerPrefs and
 * removes itself.
 */
using UnityEngine;

using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    public class GuideNightView : MonoBehaviour
    {

        /// <summary>
        /// Bounds are screen fractions from 0 to 1, measured from the bottom-left like
        /// Input.mousePosition.
        /// </summary>
        struct Area
        {
            internal Vector2 min;
            internal Vector2 max;

            internal Area(Vector2 _min, Vector2 _max)
            {
                min = _min;
                max = _max;
            }
        }

        GameObject fingerPref;

        Button restartBtn;
        Button goOnBtn;

        GameObject finger = null;

        bool DetectClick = false;
        bool openedMenu = false;
        MenuLeftTopView menuScript;

        Area clickModel;
        Area clickNight;

        #region UNITY
        void Awake()
        {
            fingerPref = Resources.Load<GameObject>("Guide/GuideClickUFO");
            // clickModel is the left fifth of the screen from 70% of the height up to the top, and
            // clickNight is the left fifth from 50% to 85%. The two overlap between 70% and 85%,
            // so openedMenu decides which one counts.
            clickModel = new Area(new Vector2(0f, 0.7f), new Vector2(0.2f, 1f));
            clickNight = new Area(new Vector2(0f, 0.5f), new Vector2(0.2f, 0.85f));
        }

        void FindAndDisableRestartAndGoOn()
        {
            // Find runs only while a button is uncached, so each button is disabled once and kept.
            if (restartBtn == null && GameObject.Find("RestartButton") != null)
            {
                restartBtn = GameObject.Find("RestartButton").GetComponent<Button>();
                restartBtn.interactable = false;
            }
            if (goOnBtn == null && GameObject.Find("GoonButton") != null)
            {
                goOnBtn = GameObject.Find("GoonButton").GetComponent<Button>();
                goOnBtn.interactable = false;
            }

            // The finger check stops GoBackToMap, and its listener registration, from repeating on
            // later searches.
            if (restartBtn != null && goOnBtn != null && finger == null)
            {
                GoBackToMap();
            }
        }

        void GoBackToMap()
        {
            DisplayFinger(new Vector3(3f, -2.8f, 0));
            // This listener is removed again in GuideComplete.
            DalneLio.Magnetism.SignalManager.EnterMapSignal.AddListener(NightGuideWorkerInMap);
        }

        void NightGuideWorkerInMap(int cur_map)
        {
            // Only map 1 starts the click stage; other maps leave the guide waiting.
            if (cur_map == 1)
            {
                menuScript = GameObject.Find("LeftTopAnchor").GetComponent<MenuLeftTopView>();

                TouchMask.Instance.SwitchTouchMask(true, true);
                DetectClick = true;
                DisplayFinger(new Vector3(-0.15f, 1.75f, 0));
            }
        }

        void GuideComplete()
        {
            DetectClick = false;
            menuScript.ModelButtonAction();
            TouchMask.Instance.SwitchTouchMask(false);
            DalneLio.Magnetism.SignalManager.EnterMapSignal.RemoveListener(NightGuideWorkerInMap);
            PlayerPrefs.SetInt("isGuidedNightModel", 1);
            // Destroy(this) removes only this component, not its GameObject.
            GameObject.Destroy(this);
        }

        void Update()
        {
            // The button search runs every third frame (frames 1, 4, 7, ...) and only in the
            // battle scene.
            if (Time.frameCount % 3 == 1)
            {
                if (GameSceneManager.Instance.CurrentScene == GameScene.Battle)
                {
                    FindAndDisableRestartAndGoOn();
                }
            }

            if (DetectClick)
            {
                // The first click in clickModel opens the menu and moves the finger; only after
                // that can a click in clickNight pick night mode and finish.
                if (Input.GetMouseButtonDown(0) && CheckMousePos(clickModel) && !openedMenu)
                {
                    menuScript.ModelButtonAction();
                    openedMenu = true;
                    DisplayFinger(new Vector3(-0.6f, 0.2f));
                }
                else if (Input.GetMouseButtonDown(0) && CheckMousePos(clickNight) && openedMenu)
                {
                    Destroy(finger);
                    menuScript.NightButtonAction();
                    GuideComplete();
                }
            }
        }
        #endregion UNITY

        bool CheckMousePos(Area area)
        {
            // The position is divided by the screen size to compare fractions: on a 1136-wide
            // screen, x = 100 gives about 0.088, inside 0 to 0.2.
            if (Input.mousePosition.x / Screen.width < area.min.x)
            {
                return false;
            }
            if (Input.mousePosition.x / Screen.width > area.max.x)
            {
                return false;
            }
            if (Input.mousePosition.y / Screen.height < area.min.y)
            {
                return false;
            }
            if (Input.mousePosition.y / Screen.height > area.max.y)
            {
                return false;
            }
            return true;
        }

        void DisplayFinger(Vector3 pos)
        {
            if (finger == null)
            {
                // The finger is created once and only moved after that.
                finger = GameObject.Instantiate(fingerPref);
            }
            // With worldPositionStays false, localPosition is relative to this object.
            finger.transform.SetParent(transform, false);
            finger.transform.localPosition = pos;
        }
    }
}
