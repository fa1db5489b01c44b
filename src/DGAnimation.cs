using UnityEngine;
using DG.Tweening;

/// <summary>
/// Shared UI animations on DOTween.
/// </summary>
public class DGAnimation : MonoBehaviour
{
	public void Init()
	{
		DOTween.Init();
	}
}
