using UnityEngine;

/// <summary>
/// One friend row of the Facebook heart panel: the friend's Facebook id.
/// </summary>
public class HeartFBAskFriend : MonoBehaviour
{
	public string _fbId;
}
