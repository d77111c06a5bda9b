/*
 * Draft entry holding a tag string; it counts as empty when the tag is empty and prints as a TAG
 * line ending in CRLF.
 */
using System;
using UnityEngine;

namespace VelveZo.NightDraft
{
    [Serializable]
    public class NightDraftTag : NightDraftObject
    {
        public string tag = string.Empty;

        public NightDraftTag(NightDraft draft) : base(draft)
        {
            
        }

        public override bool isEmpty { get { return string.IsNullOrEmpty(tag); } }

        public override string ToString()
        {
            return " - TAG -   " + tag +  "\r\n";
        }

        public override void Draw(bool offscreen)
        {
        }
    }
}
