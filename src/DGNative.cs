using UnityEngine;

/// <summary>
/// The device's own features: its OS version and the e-mail window (opened through a mailto link).
/// </summary>
public class DGNative : MonoBehaviour
{
	public string OSVersion
	{
		get { return SystemInfo.operatingSystem; }
	}

	public void PopEmailWindow(string title, string text, string address)
	{
		Application.OpenURL("mailto:" + address + "?subject=" + System.Uri.EscapeDataString(title) + "&body=" + System.Uri.EscapeDataString(text));
	}
}
