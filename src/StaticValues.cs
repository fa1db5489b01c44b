using UnityEngine;

/// <summary>
/// The game's shared state between scenes.
/// </summary>
public static class StaticValues
{
	public static bool _isIpadMini = false;

	public static GravityType _gravityType = GravityType.Top;
}
