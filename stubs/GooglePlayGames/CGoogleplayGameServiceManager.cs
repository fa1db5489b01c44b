// Stand-in for the game service's sign-in manager: Init answers success at once.
using System;

public static class CGoogleplayGameServiceManager
{
    public static void Init(Action<bool> callback)
    {
        StandIn.Engine.Output("[GameService] initialised");
        callback?.Invoke(true);
    }
}
