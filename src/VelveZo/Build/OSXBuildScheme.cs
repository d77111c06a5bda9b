/*
 * Asset type for OSX build schemes that adds one setting, the processor target: Universal, x86 or
 * x64.
 */
using UnityEngine;

namespace VelveZo.Build
{
    [CreateAssetMenu(menuName = "VelveZo/Build Scheme/OSX", order = 1000)]
    public class OSXBuildScheme : BuildScheme
    {
        public enum OSXBuildProcessor
        {
            Universal,
            x86,
            x64
        }

        public OSXBuildProcessor processorTarget;
    }
}
