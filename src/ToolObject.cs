/*
 * Holds the input fields and busy indicator that ToolEvent reads: coupon-creation settings and
 * rewards, guest redemption fields, and Facebook redemption fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolObject : MonoBehaviour
{
    public InputField m_couponID;
    public InputField m_couponCount;
    public InputField m_couponPreFix;
    public InputField m_heartCount;
    public InputField m_heartTime;
    public InputField m_coinCount;
    public InputField m_item1Count;
    public InputField m_item2Count;
    public InputField m_item3Count;
    public InputField m_item4Count;
    public InputField m_item5Count;

    public InputField m_userID;
    public InputField m_couponCode;

    public InputField m_facebookID;
    public InputField m_couponCode2;
    
    public GameObject m_indicator;
}
