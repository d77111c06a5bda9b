/*
 * Adds an Android entry to the build-scheme asset menu, with no settings beyond BuildScheme.
 */
using UnityEngine;

namespace VelveZo.Build
{
    [CreateAssetMenu(menuName = "VelveZo/Build Scheme/Android", order = 1000)]
    public class AndroidBuildScheme : BuildScheme
    {
    }
}
