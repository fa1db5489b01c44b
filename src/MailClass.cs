/*
 * Plain data container: public fields only, with no methods or validation.
 */
using UnityEngine;

public class MailClass
{
    public string descript;
    public string item_type;
    public int quantity;
    public bool isGetReward;
}
