/*
 * Shows a countdown on the first child Text, one step per second from time down to 0, and then
 * calls onFinish.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TimerUtil : MonoBehaviour
{
	private Text _timerText;
 
    void Awake()
    {
		_timerText = GetComponentInChildren<Text>();
    }

	public void CountDown(int time, Action onFinish)
    {
        StartCoroutine(CoCountDown(time, onFinish));
    }


    private IEnumerator CoCountDown(int time, Action onFinish)
    {
		// A time of 3 shows 3, 2, 1, 0 over about four scaled seconds before onFinish runs. A
		// negative time calls onFinish at once.
		while (time >= 0)
        {
			_timerText.text = time.ToString();
            yield return new WaitForSeconds(1);
            time--;
        }

        if (onFinish != null)
        {
            onFinish();
        }
    }
}
