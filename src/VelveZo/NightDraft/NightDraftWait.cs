/*
 * Draft entry for a pause, printed as "(a beat)"; it counts as empty at the 2-second default or at
 * any non-positive time.
 */
using System;
using UnityEngine;

namespace VelveZo.NightDraft
{
    [Serializable]
    public class NightDraftWait : NightDraftObject
    {
        public float waitTime = 2.0f;

        public NightDraftWait(NightDraft draft) : base(draft)
        {
            
        }

        public override bool isEmpty { get { return waitTime == 2.0f || waitTime <= 0.0f; } }

        public override string ToString()
        {
            return "(a beat)\r\n";
        }

        public override void Draw(bool offscreen)
        {
        }
    }
}
