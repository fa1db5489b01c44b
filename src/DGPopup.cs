using DG.Tweening;
using UnityEngine;

/// <summary>
/// A popup made from a prefab under a parent, closed by destroying it.
/// </summary>
public class DGPopup : MonoBehaviour
{
	/// <summary>
	/// Makes the popup from the prefab under the parent; with isAnimation it pops in.
	/// </summary>
	public static T Create<T>(GameObject prefab, Transform parent, bool isAnimation) where T : DGPopup
	{
		GameObject panel = Instantiate(prefab);
		panel.transform.SetParent(parent);
		panel.transform.localPosition = Vector3.zero;
		panel.transform.localScale = Vector3.one;
		if (isAnimation)
		{
			panel.transform.localScale = Vector3.zero;
			panel.transform.DOScale(1f, 0.3f);
		}
		T popup = panel.GetComponent<T>();
		return popup != null ? popup : panel.AddComponent<T>();
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
