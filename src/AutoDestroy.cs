/*
 * Destroys its game object after a random delay between minTime and maxTime seconds, picked once
 * in Start.
 */
using UnityEngine;
public class AutoDestroy : MonoBehaviour {
	public float minTime = 0;
	public float maxTime = 1;
	private float destroyTime;
	// Use this for initialization
	void Start () {
		this.destroyTime = Random.Range (minTime, maxTime);
		Invoke ("DestroySelf",destroyTime);
	}

	void DestroySelf()
	{
		DestroyImmediate (this.gameObject);
	}
}
