/*
 * Tuning panel for the NegativeIron components under nativeRoot. Each tRoot row must have six
 * children in a fixed order: force field, up, down, time field, up, down. Init collects the
 * NegativeIrons, fills the fields from the first one and sets initOK. After that, edits to force
 * fields 0–1 and time fields 0–2 are parsed and written to every collected NegativeIron. Up/down
 * buttons step force by 0.1 and time by 1.0, which fires the same value handlers.
 */
using UnityEngine;
using UnityEngine.UI;

using DalneLio.Magnetism.Battle;

public class ForceTestScript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other code can reach SetForceText.
    /// </summary>
    public static ForceTestScript Instance;

    /// <summary>
    /// 测试对象
    /// </summary>
    public Transform nativeRoot;
    public Transform[] tRoot;
    public Button initButton;
    public Button ToogleButton;
    public Text forceText;

    const string forceFormatStr = "  力度{0}              时间";
    InputField[] forceFields;
    Button[] forceUpButtons;
    Button[] forceDownButtons;
    InputField[] timeFields;
    Button[] timeUpButtons;
    Button[] timeDownButtons;
    Text initButtonText;

    void Awake()
    {
        Instance = this;

        // InitButtons indexes timeFields[2], so tRoot needs at least three rows.
        int length = tRoot.Length;
        forceFields = new InputField[length];
        forceUpButtons = new Button[length];
        forceDownButtons = new Button[length];

        timeFields = new InputField[length];
        timeUpButtons = new Button[length];
        timeDownButtons = new Button[length];

        for (int i = 0; i < length; i++)
        {
            // Child order is fixed: 0 force field, 1 force up, 2 force down, 3 time field, 4 time
            // up, 5 time down.
            forceFields[i] = tRoot[i].GetChild(0).GetComponent<InputField>();
            forceUpButtons[i] = tRoot[i].GetChild(1).GetComponent<Button>();
            forceDownButtons[i] = tRoot[i].GetChild(2).GetComponent<Button>();

            timeFields[i] = tRoot[i].GetChild(3).GetComponent<InputField>();
            timeUpButtons[i] = tRoot[i].GetChild(4).GetComponent<Button>();
            timeDownButtons[i] = tRoot[i].GetChild(5).GetComponent<Button>();
        }

        initButtonText = initButton.GetComponentInChildren<Text>();
    }

    void Start()
    {
        initButton.onClick.AddListener(Init);
        ToogleButton.onClick.AddListener(Toggle);
        InitButtons();
    }

    //显示隐藏场景消失界面
    void Toggle()
    {
        // includeInactive is true so that hidden SectionEnd objects can be shown again.
        SectionEnd[] ends = nativeRoot.GetComponentsInChildren<SectionEnd>(true);
        foreach (SectionEnd end in ends)
        {
            end.gameObject.SetActive(!end.gameObject.activeSelf);
        }
    }

    void InitButtons()
    {
        for (int i = 0; i < forceFields.Length; i++)
        {
            // Copying i gives each lambda its own index; a for-loop variable is shared across
            // iterations, so without the copy every lambda would see Length.
            int temp = i;
            // If the text does not parse, for example the non-numeric text Init puts in
            // forceFields[2], a click does nothing.
            forceUpButtons[i].onClick.AddListener(() => { if (float.TryParse(forceFields[temp].text, out float f)) forceFields[temp].text = (f + 0.1f).ToString(); });
            timeUpButtons[i].onClick.AddListener(() => { if (float.TryParse(timeFields[temp].text, out float t)) timeFields[temp].text = (t + 1.0f).ToString(); });
        }

        for(int i = 0;i<forceFields.Length;i++)
        {
            int temp = i;
            forceDownButtons[i].onClick.AddListener(() => { if (float.TryParse(forceFields[temp].text, out float f)) forceFields[temp].text = (f - 0.1f).ToString(); });
            timeDownButtons[i].onClick.AddListener(() => { if (float.TryParse(timeFields[temp].text, out float t)) timeFields[temp].text = (t - 1.0f).ToString(); });
        }

        // forceFields[2] gets no listener; it only labels the range above ForceT1.
        forceFields[0].onValueChange.AddListener(OnForceT0Change);
        forceFields[1].onValueChange.AddListener(OnForceT1Change);

        timeFields[0].onValueChange.AddListener(OnTimeT0Change);
        timeFields[1].onValueChange.AddListener(OnTimeT1Change);
        timeFields[2].onValueChange.AddListener(OnTimeT2Change);
    }

    void OnTimeT0Change(string arg0)
    {
        Debug.Log("t0 chage");
        // Init sets the field texts before setting initOK, so these handlers return early while
        // Init is filling them.
        if (!initOK)
            return;
        if(CheckInit() && float.TryParse(arg0, out float parsed))
        {
            foreach(var temp in negativeIrons)
            {
                temp.TimeT0 = parsed;
            }
        }
    }

    void OnTimeT1Change(string arg0)
    {
        Debug.Log("t1 chage");
        if (!initOK)
            return;
        if (CheckInit() && float.TryParse(arg0, out float parsed))
        {
            foreach (var temp in negativeIrons)
            {
                temp.TimeT1 = parsed;
            }
        }
    }

    void OnTimeT2Change(string arg0)
    {
        Debug.Log("t2 chage");
        if (!initOK)
            return;
        if (CheckInit() && float.TryParse(arg0, out float parsed))
        {
            foreach (var temp in negativeIrons)
            {
                temp.TimeT2 = parsed;
            }
        }
    }

    void OnForceT1Change(string arg0)
    {
        Debug.Log("f1 chage");
        if (!initOK)
            return;

        if (CheckInit() && float.TryParse(arg0, out float parsed))
        {
            foreach (var temp in negativeIrons)
            {
                temp.ForceT1 = parsed;
            }
        }
    }

    void OnForceT0Change(string value)
    {
        Debug.Log("f0 chage");
        if (!initOK)
            return;
        if(CheckInit() && float.TryParse(value, out float parsed))
        {
            foreach(var temp in negativeIrons)
            {
                temp.ForceT0 = parsed;
            }
        }
    }

    /// <summary>
    /// Fails when the array is null or empty, or when any entry compares equal to null under
    /// Unity's overloaded ==. On failure it shows the failure text and clears initOK; success
    /// leaves initOK as it was.
    /// </summary>
    bool CheckInit()
    {
        if(negativeIrons == null || negativeIrons.Length <= 0)
        {
            initButtonText.text = "初始失败";
            initOK = false;
            return false;
        }
        else
        {
            bool result = true;
            for(int i = 0;i < negativeIrons.Length;i++)
            {
                if (negativeIrons[i] == null)
                    result = false;
            }

            if(!result)
            {
                initButtonText.text = "初始失败";
                initOK = false;
            }
            return result;
        }
    }

    NegativeIron[] negativeIrons;

    bool initOK = false;

    void Init()
    {
        // Without includeInactive, only NegativeIrons on active objects are collected.
        negativeIrons = nativeRoot.GetComponentsInChildren<NegativeIron>();
        if (!CheckInit())
            return;

        // Fields show the first NegativeIron's values; later edits write the same value to all of
        // them.
        forceFields[0].text = negativeIrons[0].ForceT0.ToString();
        forceFields[1].text = negativeIrons[0].ForceT1.ToString();
        forceFields[2].text = "大于" + negativeIrons[0].ForceT1.ToString();

        timeFields[0].text = negativeIrons[0].TimeT0.ToString();
        timeFields[1].text = negativeIrons[0].TimeT1.ToString();
        timeFields[2].text = negativeIrons[0].TimeT2.ToString();

        // The success label includes the number of NegativeIrons found.
        initButtonText.text = "初始成功" + ":" + negativeIrons.Length + "红英雄";
        initOK = true;
    }

    public void SetForceText(float force)
    {
        // The force value fills the {0} slot of forceFormatStr.
        forceText.text = string.Format(forceFormatStr,force);
    }
}
