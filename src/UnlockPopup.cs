/*
 * Runs a once-per-second hh:mm:ss countdown to StaticValues._openMapTime in m_textTimer, stopping
 * by itself when the open time is reached and leaving the last text shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnlockPopup : MonoBehaviour
{
    public Button m_btnOpenTime;
    public Button m_btnOpenChallenge;
    public Button m_btnOpenCoin;
    public Button m_btnClose;

    public Text m_textTimer;
    public Text m_textCoin;


    public void OnStartTimer()
    {
        StartCoroutine("onTimer");
    }
    
    public void OnStopTimer()
    {
        // Stopping by name only works because the same string started it in OnStartTimer; unlike
        // the timer popup, nothing is destroyed here.
        StopCoroutine("onTimer");
    }
    
    IEnumerator onTimer()
    {
        while(StaticValues._openMapTime > StaticValues.nowTime())
        {
            int remainTime = StaticValues._openMapTime - (int)StaticValues.nowTime();
            int hour = (remainTime/60)/60;
            int min = (remainTime/60)%60;
            int sec = remainTime%60;
            
            m_textTimer.text = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
            yield return new WaitForSeconds(1.0f);
        }        
    }
}
