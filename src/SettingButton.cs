/*
 * Drives one settings button whose role is set by _type: 0 toggles sound, 1 toggles effects, 2
 * logs in to or out of Facebook, and any other value opens an email window. Start draws the stored
 * state with no animation, and OnSetSwitch flips the flag in StaticValues._user, saves it, then
 * animates the same children to match. Both methods rely on a fixed child order: for the toggles
 * an image, an on-label, an off-label and a sliding knob; for the login button two sprite holders.
 */
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingButton : MonoBehaviour
{
    /// <summary>
    /// Read by both Start and OnSetSwitch, so changing it at runtime changes what the next click
    /// does but does not redraw the button.
    /// </summary>
    public int _type = 0;
    // Use this for initialization
    void Start()
    {
        if(_type == 0)
        {
            if(StaticValues._user.isSound)
            {
                // A zero-length DOFade sets the alpha at once, so the switch opens already in its
                // saved state.
                transform.GetChild(0).GetComponent<Image>().DOFade(1f, 0.0f);                
                // Both labels share one RGB color and differ only in alpha: on shows child 1 and
                // hides child 2, off does the reverse.
                transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color = new Color(20.0f / 255.0f, 151.0f / 255.0f, 186.0f / 255.0f, 1.0f);
                transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color = new Color(20.0f / 255.0f, 151.0f / 255.0f, 186.0f / 255.0f, 0f);
                // The knob rests at x = -5 when on and x = -60 when off; OnSetSwitch tweens to the
                // same two values, so they must stay in step.
                transform.GetChild(3).GetComponent<RectTransform>().anchoredPosition = new Vector3(-5f, 2.1f, 0);
            }
            else
            {
                transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.0f);
                transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color = new Color(20.0f / 255.0f, 151.0f / 255.0f, 186.0f / 255.0f, 0f);
                transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color = new Color(20.0f / 255.0f, 151.0f / 255.0f, 186.0f / 255.0f, 1f);
                transform.GetChild(3).GetComponent<RectTransform>().anchoredPosition = new Vector3(-60f, 2.1f, 0);
            }
        }
        else if(_type == 1)
        {
            if(StaticValues._user.isEffect)
            {
                transform.GetChild(0).GetComponent<Image>().DOFade(1f, 0.0f);
                transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color = new Color(20.0f / 255.0f, 151.0f / 255.0f, 186.0f / 255.0f, 1.0f);
                transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color = new Color(20.0f / 255.0f, 151.0f / 255.0f, 186.0f / 255.0f, 0f);
                transform.GetChild(3).GetComponent<RectTransform>().anchoredPosition = new Vector3(-5f, 2.1f, 0);
            }
            else
            {
                transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.0f);
                transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color = new Color(20.0f / 255.0f, 151.0f / 255.0f, 186.0f / 255.0f, 0f);
                transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color = new Color(20.0f / 255.0f, 151.0f / 255.0f, 186.0f / 255.0f, 1f);
                transform.GetChild(3).GetComponent<RectTransform>().anchoredPosition = new Vector3(-60f, 2.1f, 0);
            }
        }
        else if(_type == 2)
        {
            // Child 1's sprite means logged in and child 0's means logged out; a session only
            // counts when the internet check also passes.
            if(FB.IsLoggedIn && StaticValues.InternetStatus())
            {
                transform.GetComponent<Button>().image.sprite = transform.GetChild(1).GetComponent<Image>().sprite;
            }
            else
            {
                transform.GetComponent<Button>().image.sprite = transform.GetChild(0).GetComponent<Image>().sprite;
            }
        }
    }
    
    public void OnSetSwitch()
    {
        // Click feedback runs first for every role.
        MapUIEvent.Instance.OnButtonClick();
        if(_type == 0)
        {
            // The flag is flipped and saved before animating, so the branch below reads the new
            // value.
            StaticValues._user.isSound = !StaticValues._user.isSound;     
            StaticValues.SaveUserData();
            if(StaticValues._user.isSound)
            {
                transform.GetChild(0).GetComponent<Image>().DOFade(1f, 0.3f);
                // ToAlpha tweens only the alpha of the label color over 0.3 seconds, reaching the
                // text component through the getter and setter.
                DOTween.ToAlpha(() => transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color, x => transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color = x, 1f, 0.3f);
                DOTween.ToAlpha(() => transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color, x => transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color = x, 0f, 0.3f);
                transform.GetChild(3).GetComponent<RectTransform>().DOAnchorPosX(-5f, 0.3f);
                // Only the sound toggle starts or stops the lobby background audio; the effect
                // toggle has no such side effect.
                MapUIObjects.Instance._lobbyBg.Play();
            }
            else
            {
                transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.3f);
                DOTween.ToAlpha(() => transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color, x => transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color = x, 0f, 0.3f);
                DOTween.ToAlpha(() => transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color, x => transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color = x, 1f, 0.3f);
                transform.GetChild(3).GetComponent<RectTransform>().DOAnchorPosX(-60f, 0.3f);
                MapUIObjects.Instance._lobbyBg.Stop();
            }            
        }
        else if(_type == 1)
        {
            StaticValues._user.isEffect = !StaticValues._user.isEffect;
            StaticValues.SaveUserData();
            if(StaticValues._user.isEffect)
            {
                transform.GetChild(0).GetComponent<Image>().DOFade(1f, 0.3f);
                DOTween.ToAlpha(() => transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color, x => transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color = x, 1f, 0.3f);
                DOTween.ToAlpha(() => transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color, x => transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color = x, 0f, 0.3f);
                transform.GetChild(3).GetComponent<RectTransform>().DOAnchorPosX(-5f, 0.3f);
            }
            else
            {
                transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.3f);
                DOTween.ToAlpha(() => transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color, x => transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color = x, 0f, 0.3f);
                DOTween.ToAlpha(() => transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color, x => transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().color = x, 1f, 0.3f);
                transform.GetChild(3).GetComponent<RectTransform>().DOAnchorPosX(-60f, 0.3f);
            }            
        }
        else if(_type == 2)
        {            
            if(FB.IsLoggedIn && StaticValues.InternetStatus())
            {
                FB.LogOut();
                // The logged-out sprite is shown at once, without waiting for any callback.
                GetComponent<Button>().image.sprite = transform.GetChild(0).GetComponent<Image>().sprite;
                StaticValues.SaveUserData();
                // Both callbacks only write to the log or do nothing, so the outcome leaves this
                // button unchanged.
                Static.Instance.LoginGameCenter(
                (success) =>
                {
                    if (success)
                    {
                        Debug.Log("Authenticated, checking achievements");                        
                    }
                    else
                    {
                        Debug.Log("Failed to authenticate");                        
                    }
                },
                () =>
                {
                });
                
            }    
            else
            {
                List<string> perms = new List<string>(){"public_profile", "email", "user_friends"};
                // The callback runs whatever the result: it clears _isOpenEvent and loads
                // LoadScene, replacing the current scene.
                FB.LogInWithReadPermissions(perms, delegate(ILoginResult result) {
                    StaticValues._isOpenEvent = false;
		            SceneManager.LoadScene("LoadScene");
	            });
            }       
        }
        else
        {
            // The support id appended to the email text comes from _loginUser when logged in and
            // online, otherwise from _user.
            if(FB.IsLoggedIn && StaticValues.InternetStatus())
            {
                DGSingleton<DGNative>.Instance.PopEmailWindow(Define.EmailTitle, Define.EmailText + StaticValues._loginUser.supportId, Define.EmailUrl);               
            }
            else
            {                
                DGSingleton<DGNative>.Instance.PopEmailWindow(Define.EmailTitle, Define.EmailText + StaticValues._user.supportId, Define.EmailUrl);
            }            
        }
    }
    
}
