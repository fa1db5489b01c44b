/// <summary>
/// Fixed ids, addresses and texts of the game.
/// </summary>
public static class Define
{
	public const string OneSignalId = "00000000-0000-0000-0000-000000000000";
	public const string GoogleProjId = "000000000000";
}
