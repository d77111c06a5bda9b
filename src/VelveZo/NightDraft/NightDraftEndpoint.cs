using System;

namespace VelveZo.NightDraft
{
    /// <summary>
    /// Ends the conversation; name is the exit handed to whoever runs the draft (a progress map
    /// follows the exit of that name).
    /// </summary>
    [Serializable]
    public class NightDraftEndpoint : NightDraftObject
    {
        public string name = string.Empty;

        public NightDraftEndpoint(NightDraft draft) : base(draft) { }

        public override bool isEmpty { get { return string.IsNullOrEmpty(name); } }

        public override string ToString()
        {
            return " - END -   " + name + "\r\n";
        }
    }
}
