/*
 * Per-thread state a command can read while it runs. It holds cancellation flags, a random number,
 * a string-keyed store of values, and events for hard cancellation and for asking the owner to
 * fire a parallel output port by name.
 */
using System;
using System.Collections.Generic;

namespace VelveZo.JalriRix
{
    public class ScriptThreadMetaData
    {
        bool _isCancelled;
        bool _isSoftCancel;
        int _rand = -1;
        ScriptThread _threadRef;
        Dictionary<string, object> _metaData = new Dictionary<string, object>();

        public ScriptThreadMetaData(ScriptThread thread)
        {
            _threadRef = thread;

            // A new System.Random per instance gives a value from 0 to 999.
            System.Random randomObject = new System.Random();
            _rand = randomObject.Next(0, 1000);
        }

        public int rand
        {
            get
            {
                return _rand;
            }
        }

        public bool isCancelled
        {
            get
            {
                return _isCancelled;
            }
        }

        public bool isSoftCancel
        {
            get
            {
                return _isSoftCancel;
            }
        }

        public ScriptThread threadRef
        {
            get
            {
                return _threadRef;
            }
        }

        public event MessageDelegate onHardCancelled;
        public event StringDelegate onParallelThreadTrigger;


        public int dataCount
        {
            get
            {
                return _metaData.Keys.Count;
            }
        }

        /// <summary>
        /// Returns default(T) for a missing key; a stored value of another type makes the cast
        /// throw.
        /// </summary>
        public T GetMetaData<T>(string key)
        {
            if (_metaData.ContainsKey(key))
            {
                return (T)_metaData[key];
            }
            return default(T);
        }

        /// <summary>
        /// True only when the key exists and its value is non-null. Like GetMetaData, the cast
        /// throws on a type mismatch.
        /// </summary>
        public bool HasMetaData<T>(string key)
        {
            if (_metaData.ContainsKey(key))
            {
                return (T)_metaData[key] != null;
            }
            return false;
        }

        public void SetMetaData<T>(string key, T value)
        {
            if (!_metaData.ContainsKey(key))
                _metaData.Add(key, value);
            else
            {
                _metaData[key] = value;
            }
        }

        /// <summary>
        /// Records the cancel; only a hard cancel raises onHardCancelled, which lets a command stop
        /// at once.
        /// </summary>
        public void TriggerCancel(bool soft)
        {
            _isCancelled = true;
            _isSoftCancel = soft;
            if (!soft && onHardCancelled != null)
                onHardCancelled();
        }

        /// <summary>
        /// Clears the cancel flag only; isSoftCancel keeps its last value.
        /// </summary>
        public void TriggerResume()
        {
            _isCancelled = false;
        }

        /// <summary>
        /// Index 2 names port NextOption_2, and a string id names Next_ followed by the id,
        /// matching the ports ScriptCommandNodeContent registers.
        /// </summary>
        public void TriggerParallelThread(int parallelIndex)
        {
            if(onParallelThreadTrigger != null)
            onParallelThreadTrigger("NextOption_" + parallelIndex);
        }

        public void TriggerParallelThread(string parallelID)
        {
            if(onParallelThreadTrigger != null)
            onParallelThreadTrigger("Next_" + parallelID);
        }
    }
}
