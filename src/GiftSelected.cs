/*
 * Toggle handler for a gift choice: every change calls OnButtonClick, and only switching on stores
 * productId as StaticValues._selectedGiftId.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftSelected : MonoBehaviour
{
    #region Variables - Structure

    public string productId;
    #endregion Variables

    #region Event Function - Structure

    public void OnValueChange( bool isOn )
    {
        MapUIEvent.Instance.OnButtonClick();

        if( isOn )
        {
            StaticValues._selectedGiftId = productId;
        }
    }
    #endregion Event Func
}
