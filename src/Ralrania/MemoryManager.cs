/*
 * Relays a memory warning to the subscribers of OnReceivedMemoryWarning; the message text is not
 * passed on.
 */
using System;
using VelveZo.Core;

namespace Ralrania
{
    public class MemoryManager
    {
        public Action OnReceivedMemoryWarning = () => { };

        private static string _memoryManagerDebug = "[Memory Manager]:";

        public void ReceivedMemoryWarning(string message)
        {
            ActionHelper.FireAction(OnReceivedMemoryWarning);
        }
    }
}
