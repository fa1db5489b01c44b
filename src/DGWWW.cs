using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Web requests as coroutines: the callback gets the finished request, or null when it timed out.
/// </summary>
public class DGWWW : DGSingleton<DGWWW>
{
	public void POST(string url, WWWForm form, Action<WWW> callback, float timeout)
	{
		StartCoroutine(Post(url, form, callback, timeout));
	}

	IEnumerator Post(string url, WWWForm form, Action<WWW> callback, float timeout)
	{
		WWW www = new WWW(url, form);
		float waited = 0f;
		while (!www.isDone && waited < timeout)
		{
			waited += Time.unscaledDeltaTime;
			yield return null;
		}
		callback(www.isDone ? www : null);
	}
}
