using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// Shared UI animations on DOTween.
/// </summary>
public class DGAnimation : MonoBehaviour
{
	public void Init()
	{
		DOTween.Init();
	}

	/// <summary>
	/// Counts the label from one number to another over the duration, written in the given number format.
	/// </summary>
	public void AnimateNumberTMPro(TextMeshProUGUI text, int from, int to, float duration, string format)
	{
		text.DOKill();
		float value = from;
		text.text = from.ToString(format);
		DOTween.To(() => value, x => { value = x; text.text = Mathf.RoundToInt(x).ToString(format); }, to, duration)
			.SetEase(Ease.Linear).SetTarget(text);
	}
}
