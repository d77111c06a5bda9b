/*
 * Gives lazy static access to the first scene object of type T that is found, and caches it. It
 * searches again whenever the cached reference compares equal to null.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T: MonoBehaviour {
	private static T _instance;

    public static bool Exists
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return (_instance != null);
        }
    }

	public static T Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<T>();
			}

			return _instance;
		}
	}
}
