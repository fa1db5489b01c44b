/// <summary>
/// The property a Tweener animates.
/// </summary>
public enum TweenType
{
	Position,
	LocalPosion,
	AnchoredPosion,
	Rotation,
	LocalRotation,
	Scale,
	LocalScale,
}
