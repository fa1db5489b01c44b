/*
 * Holds one friend's Facebook id, name and picture URL for a toggle. When the toggle turns on,
 * these are copied into the shared StaticValues._selectedFriend.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InviteData : MonoBehaviour
{
    #region Variables - Structure

    public Sprite _coin = null;
    public Sprite _heart = null;
    public Sprite _heartTime = null;
    public Sprite[] _items = null;

    public string _facebookId;
    public string _name;
    public string _picUrl;

    public FriendData _friend;

    public List<string> _facebookIds;

    #endregion Variables

    #region Event Function - Structure

    public void OnValueChange( bool isOn )
    {
        // The copy is skipped when _selectedFriend is null, and switching off leaves the earlier
        // selection in place.
        if( isOn && StaticValues._selectedFriend != null )
        {
            StaticValues._selectedFriend.facebookId = _facebookId;
            StaticValues._selectedFriend.picUrl = _picUrl;
            StaticValues._selectedFriend.friendName = _name;
        }
    }
    #endregion Event Func
}
