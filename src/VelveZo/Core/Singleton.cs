/*
 * Gives each subclass T one lazily created instance, built with its parameterless constructor on
 * the first read of instance and reused after that.
 */
using UnityEngine;

namespace VelveZo.Core
{
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
        private static T _instance;

        protected Singleton()
        {

        }
    }
}
