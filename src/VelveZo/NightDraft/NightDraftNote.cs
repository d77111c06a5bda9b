/*
 * Free-text draft entry: it counts as empty when it has no text, ToString prints the text followed
 * by CRLF, and Draw does nothing.
 */
using System;
using UnityEngine;

namespace VelveZo.NightDraft
{
    [Serializable]
    public class NightDraftNote : NightDraftObject
    {
        public string noteText = string.Empty;

        public NightDraftNote(NightDraft draft) : base (draft)
        {

        }

        public override bool isEmpty { get { return string.IsNullOrEmpty(noteText); } }

        public override void Draw(bool offscreen)
        {
        }

        public override string ToString()
        {
            return noteText + "\r\n";
        }
    }
}
