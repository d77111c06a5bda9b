/*
 * Serializable pairing of an exit event name with a next ID; the one-argument constructor sets
 * nextID to -1.
 */
using System;
using UnityEngine;

namespace VelveZo.Progression
{
    [Serializable]
    public struct ProgressEvent
    {
        public ProgressEvent( string name )
        {
            eventName = name;
            nextID = -1;
        }

        public ProgressEvent( string name, int next )
        {
            eventName = name;
            nextID = next;
        }

        public string eventName;
        public int nextID;
    }
}
