using UnityEngine;

namespace VelveZo.Core
{
    /// <summary>
    /// Base for the singleton, deriving from NSBehaviour.
    /// Adds Singleton behavior. It will also warn if you try to create duplicates.
    /// </summary>
    public abstract class NSSingletonBehaviour<T> : NSBehaviour where T : NSBehaviour
    {
        // Static instance
        private static T s_instance = null;

        //- Methods
        //  Ensures we have a singleton behavior, else it will complain if one already exists.
        protected virtual void Awake()
        {
            // Looks up T on this object, which assumes the concrete component is T.
            T thisInstance = GetComponent<T>();
            if (s_instance == null)
            {
                s_instance = thisInstance;
                gameObject.name = typeof(T).Name + "Singleton";
                // The first instance survives scene loads, and later copies are destroyed.
                DontDestroyOnLoad(gameObject);
            }
            else if (s_instance != thisInstance)
            {
                Debug.LogError(string.Format("A singleton of type {0} already exists. Destroying duplicate instance.", typeof(T).ToString()));
                // Destroys the whole GameObject, including any other components on it.
                DestroyImmediate(thisInstance.gameObject);
            }
        }
        //- Static Methods
        // FOR TESTING ONLY: Resets the singletons instance. This is not intended for use outside of the test framework.
        public static void ResetInstance()
        {
            if (s_instance != null)
            {
                DestroyImmediate(s_instance.gameObject);
                s_instance = null;
                // Creates a fresh instance. Its Awake registers it, because s_instance was cleared
                // first.
                new GameObject().AddComponent<T>();
            }
        }

        // Exposed instance to access shared methods
        public static T instance
        {
            get
            {
                if (s_instance == null)
                {
                    // Assumes AddComponent runs Awake synchronously, which sets s_instance before
                    // the return below.
                    new GameObject().AddComponent<T>();
                }

                return s_instance;
            }
        }
    }
}
