// Stand-in helper (not part of Steamworks.NET): answers the SDK's asynchronous calls on a later frame, from Engine.Updated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	internal static class Later
	{
		static readonly List<KeyValuePair<int, Action>> _queue = new List<KeyValuePair<int, Action>>();

		static Later()
		{
			Engine.Updated += Pump;
			Engine.Resetting += _queue.Clear;
		}

		internal static void Run(Action answer) { _queue.Add(new KeyValuePair<int, Action>(Time.frameCount, answer)); }

		static void Pump()
		{
			int now = Time.frameCount;
			List<KeyValuePair<int, Action>> due = _queue.FindAll(q => q.Key < now);
			_queue.RemoveAll(q => q.Key < now);
			foreach (KeyValuePair<int, Action> q in due)
			{
				try { q.Value(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
