/*
 * A draft step that holds only a target tag name. It counts as empty until that name is set, and
 * it prints as a GO TO line followed by the tag.
 */
using System;

namespace VelveZo.NightDraft
{
    /// <summary>
    /// Jumps to the root-level NightDraftTag named tag.
    /// </summary>
    [Serializable]
    public class NightDraftGoTo : NightDraftObject
    {
        public string tag = string.Empty;

        public NightDraftGoTo(NightDraft draft) : base(draft) { }

        public override bool isEmpty { get { return string.IsNullOrEmpty(tag); } }

        public override string ToString()
        {
            return " - GO TO -   " + tag + "\r\n";
        }
    }
}
