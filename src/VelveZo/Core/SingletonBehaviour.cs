/*
 * Finds or creates the single MonoBehaviour of a subclass type. It tries the cached reference
 * first, then any instance in the scene, then a new object: either a fresh GameObject or an
 * instantiated prefab. Every call reapplies hide flags and, when asked, DontDestroyOnLoad. For
 * play-only requests it returns null outside play mode.
 */
using UnityEngine;

namespace VelveZo.Core
{
	public abstract class SingletonBehaviour : MonoBehaviour
	{
		private bool _onlyInPlayMode	= false;

		#region Static access code
		protected static T getMain<T>(ref T main_obj, bool hide=true, bool dontDestroy=false, bool onlyInPlay=false) where T : SingletonBehaviour
		{
			if (onlyInPlay && !Application.isPlaying)
			{
				return null;
			}

			if (main_obj == null)
			{
				// Look for object in scene
				main_obj = GameObject.FindObjectOfType<T>();
			}

			if (main_obj == null)
			{
				// Make new object
				GameObject go = new GameObject(typeof(T).ToString());
				main_obj = go.AddComponent<T>();

				// Only objects created here record the play-only flag; an object found in the
				// scene keeps its own value.
				main_obj._onlyInPlayMode = onlyInPlay;
			}

			if (hide)
			{
				main_obj.Hide();
			}
			else
			{
				main_obj.Reveal();
			}

			if(dontDestroy)
			{
				GameObject.DontDestroyOnLoad(main_obj.gameObject);
			}

			return main_obj;
		}

		protected static T getMain<T>(ref T main_obj, T prefab, bool hide=true, bool dontDestroy=false, bool onlyInPlay=false) where T : SingletonBehaviour
		{
			if (onlyInPlay && !Application.isPlaying)
			{
				return null;
			}

			if (main_obj == null)
			{
				// Look for object in scene
				main_obj = GameObject.FindObjectOfType<T>();
			}

			if (main_obj == null)
			{
				// Make new object
				main_obj = GameObject.Instantiate(prefab);

				if (main_obj == null)
				{
					// If instantiation yields nothing, the prefab-free overload builds a plain
					// object, with DontDestroyOnLoad and the play-mode gate turned off for that
					// inner call.
					main_obj = getMain<T>(ref main_obj, hide, false, false);
				}

				main_obj._onlyInPlayMode = onlyInPlay;
			}

			if (hide)
			{
				main_obj.Hide();
			}
			else
			{
				main_obj.Reveal();
			}

			if(dontDestroy)
			{
				GameObject.DontDestroyOnLoad(main_obj.gameObject);
			}

			return main_obj;
		}

		protected void Reveal()
		{
			gameObject.hideFlags = HideFlags.None;
		}

		protected void Hide()
		{
			gameObject.hideFlags = HideFlags.None;
		}

		#endregion

		private void OnValidate()
		{
			// Runs when the editor validates the object, and it only logs; the object stays in
			// place.
			if(_onlyInPlayMode && !UnityEngine.Application.isPlaying)
			{
				Debug.Log("This object '" + gameObject.name + " should not exist in edit mode!");
			}
		}
	}
}
