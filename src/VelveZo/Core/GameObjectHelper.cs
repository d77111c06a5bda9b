/*
 * Reports a GameObject as a prefab when its scene is invalid, meaning it belongs to no loaded
 * scene; calling it in the editor outside play mode throws.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VelveZo.Core
{
    public static class GameObjectHelper
    {
        public static bool IsPrefab(this GameObject gameObject)
        {
            if (Application.isEditor && !Application.isPlaying)
            {
                throw new InvalidOperationException("IsPrefab() can only be called in play mode");
            }

            return !gameObject.scene.IsValid();
        }
    }
}
