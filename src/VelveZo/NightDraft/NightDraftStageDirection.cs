/*
 * Draft entry that holds a StageDirection reference and keeps the base class's drawing and text
 * behavior.
 */
using System;
using UnityEngine;

namespace VelveZo.NightDraft
{
    [Serializable]
    public class NightDraftStageDirection : NightDraftObject
    {
        public StageDirection stageDirection;

        public NightDraftStageDirection(NightDraft draft) : base(draft)
        {
            
        }
    }
}
