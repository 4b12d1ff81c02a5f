/*
 * A slider sets the static NegativeIron.FullForceFixRate, shared by every NegativeIron, and
 * mirrors the value in rateText.
 */
using UnityEngine;
using UnityEngine.UI;
using DalneLio.Magnetism.Battle;

public class ForceTestScript2 : MonoBehaviour
{
    public Text rateText;
    public Slider slider;
    void Awake()
    {
        slider.onValueChanged.AddListener(Change);
    }

    void Change(float arg0)
    {
        rateText.text = arg0.ToString();
        NegativeIron.FullForceFixRate = arg0;
    }
}
