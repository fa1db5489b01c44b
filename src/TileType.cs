/// <summary>
/// What a board tile holds besides its block. The numbers are stored in stage data, so keep them as they are.
/// The belts (MoveUp to MoveRightDownCross) form one run; the cross belts are its last twelve.
/// </summary>
public enum TileType
{
	None = 0,
	Warp1 = 1,
	Warp2 = 2,
	Web = 3,
	AddUp = 4,
	AddDown = 5,
	BlackHole = 6,
	WhiteHole = 7,
	GoalUp = 8,
	GoalDown = 9,

	MoveUp = 10,
	MoveDown = 11,
	MoveLeft = 12,
	MoveRight = 13,
	MoveUpCross = 14,
	MoveDownCross = 15,
	MoveLeftCross = 16,
	MoveRightCross = 17,
	MoveUpLeftCross = 18,
	MoveUpRightCross = 19,
	MoveDownLeftCross = 20,
	MoveDownRightCross = 21,
	MoveLeftUpCross = 22,
	MoveLeftDownCross = 23,
	MoveRightUpCross = 24,
	MoveRightDownCross = 25,
}
