/*
 * Sends coupon tool requests to the game server: each method packs input-field text into a JSON
 * object, Base64-encodes it into one form field, shows the busy indicator and POSTs to a social
 * endpoint. The response callback hides the indicator and logs the outcome, treating a
 * result_packet status of 0 as success. One method creates coupon codes; the other two redeem a
 * code for a guest user ID or a Facebook ID.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ToolEvent : MonoBehaviour
{
    public ToolObject m_objects;

    public void SendMakeCoupon()
    {
        // Reward fields are positional: item1 to item3 carry the heart count, heart time and coin
        // count, and item4 to item8 carry the five item counts; all are sent as the raw field
        // text, without parsing.
        JSONObject sendData = new JSONObject(JSONObject.Type.OBJECT);
        sendData.AddField("coupon_id", m_objects.m_couponID.text);
        sendData.AddField("count", m_objects.m_couponCount.text);
        sendData.AddField("prefix", m_objects.m_couponPreFix.text);
        sendData.AddField("item1", m_objects.m_heartCount.text);
        sendData.AddField("item2", m_objects.m_heartTime.text);
        sendData.AddField("item3", m_objects.m_coinCount.text);
        sendData.AddField("item4", m_objects.m_item1Count.text);
        sendData.AddField("item5", m_objects.m_item2Count.text);
        sendData.AddField("item6", m_objects.m_item3Count.text);
        sendData.AddField("item7", m_objects.m_item4Count.text);
        sendData.AddField("item8", m_objects.m_item5Count.text);

        WWWForm form = new WWWForm();
        // The JSON is printed compactly and then Base64-encoded, so the server receives it as the
        // single coupon_info field.
        form.AddField("coupon_info", DGMisc.EncodeBase64(sendData.Print(false)));
        m_objects.m_indicator.SetActive(true);

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + "/social/insertCouponCode", form, delegate (WWW response)
        {
            // The indicator is hidden before any result check, so it clears on both success and
            // failure.
            m_objects.m_indicator.SetActive(false);
            Debug.Log(response);

            if (response.error == null)
            {
                JSONObject responseResult = new JSONObject(response.text, -2, false, false);
                // A status of 0 in result_packet means the server accepted the coupon; any other
                // status, or a transport error, only logs "error".
                if (responseResult["result_packet"]["status"].n == 0)
                {
                    Debug.Log("success");
                }
                else
                {
                    Debug.Log("error");
                }
            }
            else
            {
                Debug.Log("error");
            }
        }, 300);
    }

    public void SendCouponData()
    {
        JSONObject sendData = new JSONObject(JSONObject.Type.OBJECT);
        sendData.AddField("user_id", m_objects.m_userID.text);
        sendData.AddField("code", m_objects.m_couponCode.text);

        WWWForm form = new WWWForm();
        // Redemption uses the same encoding under the user_info field, carrying the guest user ID
        // and the code.
        form.AddField("user_info", DGMisc.EncodeBase64(sendData.Print(false)));
        m_objects.m_indicator.SetActive(true);

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + "/social/getEventCouponGuest", form, delegate (WWW response)
        {
            m_objects.m_indicator.SetActive(false);
            Debug.Log(response);

            if (response.error == null)
            {
                JSONObject responseResult = new JSONObject(response.text, -2, false, false);
                // Both outcomes log the full parsed response, so its status can be read from the
                // log.
                if (responseResult["result_packet"]["status"].n == 0)
                {
                    Debug.Log(responseResult);
                }
                else
                {
                    Debug.Log(responseResult);
                }
            }
            else
            {
                Debug.Log("error");
            }
        }, 10);
    }

    public void SendCouponDataFacebook()
    {
        JSONObject sendData = new JSONObject(JSONObject.Type.OBJECT);
        // Same request as the guest redemption, but keyed by Facebook ID and sent to the Facebook
        // endpoint.
        sendData.AddField("facebook_id", m_objects.m_facebookID.text);
        sendData.AddField("code", m_objects.m_couponCode2.text);

        WWWForm form = new WWWForm();
        form.AddField("user_info", DGMisc.EncodeBase64(sendData.Print(false)));
        m_objects.m_indicator.SetActive(true);

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + "/social/getEventCouponFacebook", form, delegate (WWW response)
        {
            m_objects.m_indicator.SetActive(false);
            Debug.Log(response);

            if (response.error == null)
            {
                JSONObject responseResult = new JSONObject(response.text, -2, false, false);
                if (responseResult["result_packet"]["status"].n == 0)
                {
                    Debug.Log(responseResult);
                }
                else
                {
                    Debug.Log(responseResult);
                }
            }
            else
            {
                Debug.Log("error");
            }
        }, 10);
    }
}
