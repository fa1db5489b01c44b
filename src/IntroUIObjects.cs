/*
 * Gives scene-wide access to the intro logo object by finding the scene's instance, or else
 * creating one that persists across scene loads and has no logo assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroUIObjects : MonoBehaviour 
{
	private static IntroUIObjects _instance;
	
	public static IntroUIObjects Instance
    {
		get{
				if(!_instance)
				{
					_instance = FindObjectOfType(typeof(IntroUIObjects)) as IntroUIObjects;
					if(!_instance )
					{
						_instance = new GameObject("UILayer").AddComponent(typeof(IntroUIObjects)) as IntroUIObjects;
						DontDestroyOnLoad(_instance);		
					}
				}
				return _instance;
			}
		}
	
	
	public GameObject _logoImage2;
}
