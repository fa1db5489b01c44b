/*
 * Checks the screen shape every frame. When it switches between portrait (taller than wide) and
 * landscape, it resets the canvas scaler's reference resolution and can rescale the main camera
 * and the scroll canvas. A square screen counts as landscape.
 */
using UnityEngine;
using UnityEngine.UI;
public class AutoCheckScreen : MonoBehaviour {
	/// <summary>
	/// Holds the last orientation applied, so Update calls a handler only on a change.
	/// </summary>
	private ScreenOrientation orientation;
	public bool _checkCameraSize = true;
	public bool _checkGridSize;
	public RectTransform _scrollCanvas;
	void Start () {
		if (Screen.height > Screen.width){
			OnScreenPortrait ();
		}else {
			OnScreenLandscape ();
		}
	}

	void Update () {
		if (Screen.height > Screen.width) {
			if (this.orientation != ScreenOrientation.Portrait) {
				OnScreenPortrait ();
			}
		} else if (Screen.width >= Screen.height) {
			if (this.orientation != ScreenOrientation.Landscape) {
				OnScreenLandscape ();
			}
		}
	}

	void OnScreenLandscape()
	{		
		CanvasScaler canvasScaler = this.gameObject.GetComponent<CanvasScaler> ();
		canvasScaler.referenceResolution = new Vector2 (768, 768);
		this.orientation = ScreenOrientation.Landscape;
		if (_checkCameraSize) {
		}
		if (_checkGridSize) {
			// 1.775 is the height/width ratio that keeps size 682.6; for a 1080x1920 screen, ratio
			// is about 1.0016 and size about 683.7.
			float ratio = ((float)Screen.height/(float)Screen.width) / 1.775f;

			// On a 1920x1080 landscape screen the ratio is about 0.317, which gives a size of
			// about 216.3.
			Camera.main.orthographicSize = 682.6f*ratio;
			Vector3 tmp = Camera.main.transform.position;
			Camera.main.transform.position = new Vector3 (tmp.x,tmp.y,tmp.z);
			Vector2 position = this._scrollCanvas.anchoredPosition;
			// Sets y to 682.6 minus the new size, about -1.1 for a 1080x1920 screen.
			this._scrollCanvas.anchoredPosition = new Vector2 (position.x,682.6f - Camera.main.orthographicSize);
		}
	}

	void OnScreenPortrait()
	{
		CanvasScaler canvasScaler = this.gameObject.GetComponent<CanvasScaler> ();
		canvasScaler.referenceResolution = new Vector2 (768, 768);
		this.orientation = ScreenOrientation.Portrait;
		if (_checkCameraSize) {
		}
		if (_checkGridSize) {
			// This is the same formula as in landscape, so the size depends only on the
			// height-to-width ratio.
			float ratio = ((float)Screen.height/(float)Screen.width) / 1.775f;

			Camera.main.orthographicSize = 682.6f*ratio;
			Vector3 tmp = Camera.main.transform.position;
			Camera.main.transform.position = new Vector3 (tmp.x,tmp.y,tmp.z);
			Vector2 position = this._scrollCanvas.anchoredPosition;
			this._scrollCanvas.anchoredPosition = new Vector2 (position.x,682.6f - Camera.main.orthographicSize);
		}
	}
}
