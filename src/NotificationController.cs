/*
 * Reacts to app focus changes and the Escape key. Once TimeManager has set IsTimeInitOk, regaining
 * focus runs TimeManager.CheckRecoverHealth one frame later, so health earned while away is
 * granted. Pressing Escape in any scene except Null and Loading opens a quit confirmation, and
 * isQuitting blocks a second window until the cancel callback clears it.
 */
using UnityEngine;
using System.Collections;
using DalneLio.Magnetism;
using UnityEngine.UI;

public class NotificationController : MonoBehaviour
{
    public Text notiMsg;

    /// <summary>
    /// Static, so TimeManager can set it without a reference to this component; nothing here resets
    /// it.
    /// </summary>
    public static bool IsTimeInitOk = false;

    private int LastNotificationId = 0;

    [HideInInspector]
    public bool InitedTalkingData = false;

    bool isQuitting;

    public static string _deviceID = string.Empty;

    void Start()
    {
                InitCtr();
    }

    void InitCtr()
    {
        StartCoroutine(CleanNotification());
    }

    void OnApplicationPause(bool paused)
    {
        // Pause handling is skipped until TimeManager's CheckRecoverHealth has finished at least
        // once.
        if (!IsTimeInitOk)
        {
            return;
        }
        if (paused)
        {          
            if (GameConfigModel.Instance.HealthMax > 0 && GameConfigModel.Instance.HealthRecoverDelay > 0)
            {
                int delayMin = (GameConfigModel.Instance.HealthMax - PlayerModel.Instance.CurrentHealth) * GameConfigModel.Instance.HealthRecoverDelay + 1;   //1分钟缓存
                if (delayMin > 1)
                {
                    int delaySec = delayMin * 60;
                }
            }
        }
        else
        {
         
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (IsTimeInitOk && focusStatus)
        {
            StartCoroutine(CleanNotification());
            StartCoroutine(CoCheckRecoverHealth());
        }
    }

    IEnumerator CleanNotification()
    {
        yield return null;
        yield return null;
    }

    IEnumerator CoCheckRecoverHealth()
    {
        yield return null;
        TimeManager.Instance.CheckRecoverHealth();
    }

    void Update()
    {
        if (!isQuitting && Input.GetKeyDown(KeyCode.Escape) && GameSceneManager.Instance.CurrentScene != GameScene.Null && GameSceneManager.Instance.CurrentScene != GameScene.Loading)
        {
            isQuitting = true;
            DisplayUtil.ShowOKCancelWindow("Notify_Quit", () =>
                {
                    // Confirming quits the app, so isQuitting is reset only on cancel.
                    Application.Quit();
                }, () =>
                {
                    isQuitting = false;
                });
        }
    }
}
