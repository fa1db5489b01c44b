/*
 * Counts down to StaticValues._openMapTime once per second as hh:mm:ss in m_textTimer; OnStopTimer
 * halts the coroutine and destroys the parent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimerPopup : MonoBehaviour
{
    public Text m_textTimer;


    public void OnStartTimer()
    {
        StartCoroutine("onTimer1");
    }
    
    public void OnStopTimer()
    {
        StopCoroutine("onTimer1");
        DestroyImmediate(transform.parent.gameObject);
    }
    
    IEnumerator onTimer1()
    {
        while(StaticValues._openMapTime > StaticValues.nowTime())
        {
            int remainTime = StaticValues._openMapTime - (int)StaticValues.nowTime();
            // For 3725 seconds left: 1 hour, 2 minutes, 5 seconds, shown as 01:02:05.
            int hour = (remainTime/60)/60;
            int min = (remainTime/60)%60;
            int sec = remainTime%60;
            
            m_textTimer.text = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
            yield return new WaitForSeconds(1.0f);
        }        
    }
}
