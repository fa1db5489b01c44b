/*
 * A lazily created singleton that reports the player as signed in only while Facebook is logged in
 * and the network is reachable.
 */
using Facebook.Unity;

/// <summary>
/// The player's sign-in state.
/// </summary>
public class MainDataController
{
	static MainDataController _instance;

	public static MainDataController Instance
	{
		get
		{
			if (_instance == null)
				_instance = new MainDataController();
			return _instance;
		}
	}

	public bool IsLogin()
	{
		return FB.IsLoggedIn && StaticValues.InternetStatus();
	}
}
