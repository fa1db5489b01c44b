/*
 * Sets a UI Image's sprite from a picture at a URL. FBLoadImage answers from the cache when
 * isCache allows; otherwise the Load coroutine downloads the picture, builds a centre-pivoted
 * sprite from it, caches it if asked and assigns it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads Facebook pictures into UI images, keeping each downloaded picture for the next time.
/// </summary>
public class ImageUIManager : MonoBehaviour
{
	/// <summary>
	/// Keyed by URL, and nothing is ever removed while this component lives.
	/// </summary>
	readonly Dictionary<string, Sprite> _cache = new Dictionary<string, Sprite>();

	public static ImageUIManager GetInstance
	{
		get { return DGSingleton<ImageUIManager>.Instance; }
	}

	public void FBLoadImage(string url, Image image, bool isCache)
	{
		Sprite sprite;
		if (isCache && _cache.TryGetValue(url, out sprite))
		{
			image.sprite = sprite;
			return;
		}
		StartCoroutine(Load(url, image, isCache));
	}

	IEnumerator Load(string url, Image image, bool isCache)
	{
		WWW www = new WWW(url);
		yield return www;
		// A failed download, or an Image destroyed while waiting, leaves the image unchanged and
		// the URL uncached.
		if (!string.IsNullOrEmpty(www.error) || image == null)
			yield break;
		Texture2D texture = www.texture;
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		if (isCache)
			_cache[url] = sprite;
		image.sprite = sprite;
	}
}
