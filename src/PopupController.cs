/*
 * Closes a popup: resets the UILayer object's UIScript, then hides this popup's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupController : MonoBehaviour {
	public Text _text;
	
	public PopupController () {

	}

	public void CloseEvent() {
		GameObject.Find("UILayer").GetComponent<UIScript>().OnReset();
		this.gameObject.SetActive(false);
	}
}
