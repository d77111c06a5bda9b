// Stand-in for Steamworks.NET's SteamRemoteStorage (Steam Cloud files, kept under Application.persistentDataPath/steam/) and CallResult<T>.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		static ulong _lastCall;
		// Registered CallResults by call, and the bytes of finished reads while their answer runs.
		internal static readonly Dictionary<ulong, List<Action<SteamAPICall_t, bool>>> _waiting = new Dictionary<ulong, List<Action<SteamAPICall_t, bool>>>();
		static readonly Dictionary<ulong, byte[]> _read = new Dictionary<ulong, byte[]>();

		static SteamRemoteStorage()
		{
			Engine.Resetting += () => { _waiting.Clear(); _read.Clear(); };
		}

		static string PathOf(string file) { return Path.Combine(Application.persistentDataPath, "steam", file); }

		public static int GetFileSize(string pchFile)
		{
			FileInfo f = new FileInfo(PathOf(pchFile));
			return f.Exists ? (int)f.Length : 0;
		}

		public static bool FileDelete(string pchFile)
		{
			string path = PathOf(pchFile);
			if (!File.Exists(path))
				return false;
			File.Delete(path);
			return true;
		}

		/// <summary>Reads cubToRead bytes from nOffset on a later frame; a missing file or a range past its end answers with an I/O failure.</summary>
		public static SteamAPICall_t FileReadAsync(string pchFile, uint nOffset, uint cubToRead)
		{
			string path = PathOf(pchFile);
			return Issue(call =>
			{
				byte[] all = File.ReadAllBytes(path);
				if ((ulong)nOffset + cubToRead > (ulong)all.Length)
					return false;
				byte[] part = new byte[cubToRead];
				Array.Copy(all, nOffset, part, 0, cubToRead);
				_read[call] = part;
				return true;
			});
		}

		/// <summary>Copies the bytes of a finished read; valid only while that call's answer runs.</summary>
		public static bool FileReadAsyncComplete(SteamAPICall_t hReadCall, byte[] pvBuffer, uint cubToRead)
		{
			byte[] part;
			if (!_read.TryGetValue(hReadCall.m_SteamAPICall, out part) || cubToRead > pvBuffer.Length)
				return false;
			Array.Copy(part, pvBuffer, Math.Min(part.Length, (int)cubToRead));
			return true;
		}

		/// <summary>Writes the first cubData bytes of pvData as the whole file, on a later frame.</summary>
		public static SteamAPICall_t FileWriteAsync(string pchFile, byte[] pvData, uint cubData)
		{
			string path = PathOf(pchFile);
			byte[] copy = cubData <= pvData.Length ? pvData[..(int)cubData] : null;
			return Issue(call =>
			{
				if (copy == null)
					return false;
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, copy);
				return true;
			});
		}

		// Runs the work on a later frame, then answers every CallResult set to this call (bIOFailure = work failed or threw).
		static SteamAPICall_t Issue(Func<ulong, bool> work)
		{
			SteamAPICall_t call = new SteamAPICall_t { m_SteamAPICall = ++_lastCall };
			Engine.Later(() =>
			{
				bool ok;
				try { ok = work(call.m_SteamAPICall); }
				catch (IOException) { ok = false; }
				catch (UnauthorizedAccessException) { ok = false; }
				List<Action<SteamAPICall_t, bool>> results;
				if (_waiting.Remove(call.m_SteamAPICall, out results))
					foreach (Action<SteamAPICall_t, bool> r in results)
					{
						try { r(call, !ok); }
						catch (Exception e) { Debug.LogException(e); }
					}
				_read.Remove(call.m_SteamAPICall);
			});
			return call;
		}
	}

	/// <summary>Calls its handler once with the result of the call last given to Set.</summary>
	public sealed class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		readonly APIDispatchDelegate _func;

		public SteamAPICall_t Handle { get; private set; }

		public CallResult(APIDispatchDelegate func) { _func = func; }

		public void Set(SteamAPICall_t hAPICall)
		{
			Handle = hAPICall;
			List<Action<SteamAPICall_t, bool>> list;
			if (!SteamRemoteStorage._waiting.TryGetValue(hAPICall.m_SteamAPICall, out list))
				SteamRemoteStorage._waiting[hAPICall.m_SteamAPICall] = list = new List<Action<SteamAPICall_t, bool>>();
			list.Add(Run);
		}

		void Run(SteamAPICall_t call, bool ioFailure)
		{
			// A later Set replaces the call this result waits for.
			if (call != Handle)
				return;
			// Only SteamAPICall_t results are used by the game: the handler gets the call itself.
			_func(call is T result ? result : default(T), ioFailure);
			if (call == Handle)
				Handle = default(SteamAPICall_t);
		}
	}
}
