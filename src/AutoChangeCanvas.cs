/*
 * Holds canvas and camera values set in the inspector, which Start leaves unused.
 */
using UnityEngine;

public class AutoChangeCanvas : MonoBehaviour {
	public float width;
	public float height;
	public Camera mainCamera;
	public float cameraSize;
	public float cameraPosY;

	void Start () {

	}
}
