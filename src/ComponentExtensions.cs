/*
 * Returns a component's transform as a RectTransform, or null when it is a plain Transform.
 */
using UnityEngine;

public static class ComponentExtensions
{
	public static RectTransform rectTransform(this Component component)
	{
		return component.transform as RectTransform;
	}
}
