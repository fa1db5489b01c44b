using UnityEngine;

/// <summary>
/// One instance of T for the whole run: the scene's own if it has one, else a new object kept across scenes.
/// </summary>
public class DGSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance {
		get {
			if( !_instance ) {
				_instance = FindObjectOfType( typeof( T ) ) as T;
				if( !_instance ) {
					_instance = ( new GameObject( typeof( T ).Name ) ).AddComponent<T>();
					DontDestroyOnLoad( _instance.gameObject );
				}
			}
			return _instance;
		}
	}
}
