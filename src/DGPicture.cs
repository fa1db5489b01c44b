/*
 * Downloads an image with WWW in a coroutine and sets it, as a sprite pivoted at its centre, on
 * this object's Image or SpriteRenderer; the callback runs after the download, whether it failed
 * or not.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a picture from a web address on this object's Image or SpriteRenderer.
/// </summary>
public class DGPicture : MonoBehaviour
{
	public void SetPicture(ImageType type, string url, Action callback = null)
	{
		// An inactive object cannot start a coroutine, so the call returns without loading and
		// without calling back.
		if (string.IsNullOrEmpty(url) || !gameObject.activeInHierarchy)
			return;
		StartCoroutine(Load(type, url, callback));
	}

	IEnumerator Load(ImageType type, string url, Action callback)
	{
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			Texture2D texture = www.texture;
			Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			if (type == ImageType.UIImage)
				GetComponent<Image>().sprite = sprite;
			else
				GetComponent<SpriteRenderer>().sprite = sprite;
		}
		if (callback != null)
			callback();
	}
}
