/*
 * Developer test helpers for a Unity scene. Keyboard shortcuts and IMGUI buttons rewrite
 * PlayerModel progress, money and star records, then persist them with SavePlayerModel. A
 * screen-scaling test and coroutines that log a downloaded text file or a one-second heartbeat are
 * included too. Awake publishes the component through the static Instance so other code can reach
 * OpenAllSections. Star records are keyed as map number times 100 plus section index.
 */
using System.Collections;

using UnityEngine;

using DG.Tweening;

using UnityEngine.UI;


namespace DalneLio.Magnetism
{
    public class DebugManager : MonoBehaviour

    {

        /// <summary>
        /// Set in Awake; a later instance overwrites it.
        /// </summary>
        public static DebugManager Instance;

        public bool ShowUnityAds = true;

        public SizeAdapter adapterCanvas, windowCanvas, defaulCanvas, nativeRoot;



        Tweener tweener;

        Coroutine co;

        string cameraFieldOfView = "60";

        string resizeDeltaParaAdapter = "1";

        string resizeDeltaParaWindowCanvas = "1";

        string resizeDeltaParaDefaultCanvas = "1";

        string resizeDeltaParaNative = "1";

        string setMoney = "0";

        string setMap = "0";

        string setSection = "0";

        string setStar = "0";

        string msg = string.Empty;



        private void Awake()

        {

            Instance = this;

        }

        // Use this for initialization

        void Start()

        {

        }



        void TestSize()

        {

            // Reference resolution that the screen is compared against.
            float width = 1136;

            float height = 640;

            float rate = 1;

            // If the reference aspect (about 1.775) is wider than the screen, the scale is based
            // on width. For a 1024x768 screen, rate = 1024*640/(768*1136) ≈ 0.751.
            if (width / height > (float)Screen.width / Screen.height)

            {

                rate = Screen.width * height / (Screen.height * width);

                AppendMsg("width base");



            }

            else

            {

                // Height-based case for screens wider than the reference. For 2436x1125, rate =
                // 1125*1136/(2436*640) ≈ 0.820.
                rate = Screen.height * width / (Screen.width * height);

                AppendMsg("height base");

            }

            // Multiplies the current scale, so each call compounds on the previous result.
            transform.localScale *= rate;

            AppendMsg(string.Format("rate = {0},screen size(x:{1},y{2})", rate, Screen.width, Screen.height));

            AppendMsg(Screen.currentResolution.ToString());

        }



        void Update_kill()

        {



            if (Input.GetKeyDown(KeyCode.D))

            {

                PlayerModel.Instance.NewSectionMap = 7;

                PlayerModel.Instance.NewDaySection = 801;

                // The outer loop runs only for i = 1, giving three stars to keys 100 through 109.
                for (int i = 1; i < 2; i++)

                {

                    for (int j = 0; j < 10; j++)

                    {

                        PlayerModel.Instance.DayStarRecordDic[i * 100 + j] = 3;

                    }

                }

                PlayerModel.Instance.NewNightSection = 713;

                PlayerModel.Instance.SavePlayerModel();

                Debug.Log("now star is " + PlayerModel.Instance.StarNum);

            }



            if (Input.GetKeyDown(KeyCode.S))

            {

                PlayerModel.Instance.NewDaySection = 814;

                PlayerModel.Instance.NewSectionMap = 0;

                // Clears two star records and recomputes StarNum from the records before saving,
                // so the saved total matches.
                PlayerModel.Instance.DayStarRecordDic[100] = 0;

                PlayerModel.Instance.DayStarRecordDic[114] = 0;

                PlayerModel.Instance.UpdateStarNum();

                PlayerModel.Instance.SavePlayerModel();

            }



            if (Input.GetKeyDown(KeyCode.W))

            {

                PlayerModel.Instance.MoneyNum = 10;

                PlayerModel.Instance.InvincibleNum = 1;

                PlayerModel.Instance.SavePlayerModel();

            }



            if (Input.GetKeyDown(KeyCode.Q))

            {



            }



            if (Input.GetKeyDown(KeyCode.F))

            {

                StartCoroutine(CoLoadJson());

            }



        }



        IEnumerator CoLoadJson()

        {

            string path = "http://testdata-host.example/testdata/Info.txt";

            WWW www = new WWW(path);

            // Waits for the download to finish; the body is logged on success, otherwise the error
            // text.
            yield return www;

            if (string.IsNullOrEmpty(www.error))

            {

                Debug.Log(www.text);

            }

            else

            {

                Debug.Log(www.error);

            }

        }



        IEnumerator CoDebug()

        {

            while (true)

            {

                // WaitForSeconds uses scaled time, so the log stops while Time.timeScale is 0.
                yield return new WaitForSeconds(1);

                Debug.Log("Hit CoDebug");

            }

        }



        void OnGUI_kill()

        {



            TestUI();

        }



        public void AppendMsg(string msg)

        {

        }



        void TestUI()

        {

            if (GUI.Button(new Rect(new Vector2(Screen.width - 60, 50), new Vector2(60, 40)), "CLEAN"))

            {

                OpenAllSections();

            }



            if (GUI.Button(new Rect(new Vector2(Screen.width - 60, 110), new Vector2(60, 40)), "MONEY"))

            {

                PlayerModel.Instance.MoneyNum = 9999;

                PlayerModel.Instance.InvincibleNum = 10;

                PlayerModel.Instance.SavePlayerModel();

            }



            if (msg != string.Empty)
            {

                GUILayout.Label(msg);

            }

        }



        public void OpenAllSections()

        {

            PlayerModel.Instance.NewSectionMap = 7;

            PlayerModel.Instance.NewDaySection = 814;

            PlayerModel.Instance.NewNightSection = 814;



            // Covers keys 101 through 814: i is the map (1–8) and j the section (0–14), e.g. i=3,
            // j=7 gives 307. Every branch below writes three stars.
            for (int i = 1; i <= 8; i++)

            {

                for (int j = 0; j < 15; j++)

                {

                    if (j > 4)

                    {

                        if (i == 6)
                        {

                            PlayerModel.Instance.DayStarRecordDic[i * 100 + j] = 3;

                        }

                        else
                        {

                            PlayerModel.Instance.DayStarRecordDic[i * 100 + j] = 3;

                        }



                    }

                    else

                    {

                        PlayerModel.Instance.DayStarRecordDic[i * 100 + j] = 3;

                    }


                }

            }



            // FindObjectsOfType returns only active loaded objects, so only buttons on screen are
            // refreshed to the day-mode state.
            SectionButton[] sbtns = FindObjectsOfType<SectionButton>();



            if (sbtns != null)
            {

                for (int i = 0; i < sbtns.Length; i++)
                {

                    sbtns[i].UpdateButtonState(PlayMode.Day);

                }

            }



            // Recomputes the star total from the records just written, then saves.
            PlayerModel.Instance.UpdateStarNum();

            PlayerModel.Instance.SavePlayerModel();

            Debug.Log("update success" + PlayerModel.Instance.StarNum);

        }



    }

}
