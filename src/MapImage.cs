using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An area's map picture, kept loaded only while the area is near the camera.
/// </summary>
public class MapImage : MonoBehaviour
{
	public Sprite _sprite;

	public void SetImage(bool isVisible)
	{
		GetComponent<Image>().sprite = isVisible ? _sprite : null;
	}
}
