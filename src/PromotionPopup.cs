/*
 * Shows a promotion popup whose image and button link come from the PromotionList entries, and on
 * close plays a pop-down animation before running the caller's callback. A Japanese system
 * language picks entry 1; any other language picks entry 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PromotionData
{
    public Sprite m_iconImage;
    public Sprite m_fullImageAOS;
    public Sprite m_fullImageIOS;
    public string m_title;
    public string m_downUrl;
    public string m_fullUrl;
}

public class PromotionPopup : MonoBehaviour
{
    public Button m_closeBtn;
    public Button m_popupBtn;

    public Image m_popupImage;

    private Animator m_animator;

    private Action m_callback;

    private void Start()
    {
        m_animator = GetComponent<Animator>();

        // The Japanese branch reads entry 1, so it needs at least two entries; with no entries, no
        // image or link is set.
        if (PromotionList.Instance.m_data.Length > 0)
        {
            if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                m_popupImage.sprite = PromotionList.Instance.m_data[1].m_fullImageAOS;
                m_popupBtn.onClick.AddListener(delegate ()
                {
                    Application.OpenURL(PromotionList.Instance.m_data[1].m_fullUrl);
                });
            }
            else
            {
                m_popupImage.sprite = PromotionList.Instance.m_data[0].m_fullImageAOS;
                m_popupBtn.onClick.AddListener(delegate ()
                {
                    Application.OpenURL(PromotionList.Instance.m_data[0].m_fullUrl);
                });
            }
        }
    }

    public void OnClose(Action callback)
    {
        m_callback = callback;
        StartCoroutine("AnimationCallback");
    }

    /// <summary>
    /// Waits for the length of the clip named PopdownAnim, found by scanning the controller's
    /// clips; if no clip matches, it waits zero seconds, and without an Animator the callback runs
    /// at once.
    /// </summary>
    IEnumerator AnimationCallback()
    {
        if (m_animator != null)
        {
            m_animator.Play("PopdownAnim");

            float playTime = 0;
            for (int i = 0; i < m_animator.runtimeAnimatorController.animationClips.Length; i++)
            {
                if (m_animator.runtimeAnimatorController.animationClips[i].name == "PopdownAnim")
                {
                    playTime = m_animator.runtimeAnimatorController.animationClips[i].length;
                    break;
                }
            }

            yield return new WaitForSeconds(playTime);
        }

        m_callback();
    }
}
