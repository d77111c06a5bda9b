/*
 * Asset type for Linux build schemes that adds one setting, the processor target: Universal, x86
 * or x64.
 */
using UnityEngine;

namespace VelveZo.Build
{
    [CreateAssetMenu(menuName = "VelveZo/Build Scheme/Linux", order = 1000)]
    public class LinuxBuildScheme : BuildScheme
    {
        public enum LinuxBuildProcessor
        {
            Universal,
            x86,
            x64
        }

        public LinuxBuildProcessor processorTarget;
    }
}
