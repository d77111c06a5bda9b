// Stand-in for Sony's PS4 SavedGame plugin (Sony.PS4.SavedGame): slots are files under Application.persistentDataPath/ps4/, results arrive on a later frame.
using System;
using System.IO;
using UnityEngine;

namespace Sony.PS4.SavedGame
{
	public static class Main
	{
		public static void Initialise() { }
	}

	public class Messages
	{
		public enum MessageType { OnGameSaved, OnSaveError, OnGameLoaded, OnLoadError, OnLoadNoData, OnGameDeleted }

		public class PluginMessage
		{
			public MessageType type;
		}
	}

	public static class SaveLoad
	{
		public class SavedGameSlotParams
		{
			public int userId;
			public string titleId;
			public string dirName;
			public string fileName;
		}

		static byte[] _loaded;

		public static event Action<Messages.PluginMessage> OnGameSaved;
		public static event Action<Messages.PluginMessage> OnSaveError;
		public static event Action<Messages.PluginMessage> OnGameLoaded;
		public static event Action<Messages.PluginMessage> OnLoadError;
		public static event Action<Messages.PluginMessage> OnLoadNoData;
		public static event Action<Messages.PluginMessage> OnGameDeleted;

		static SaveLoad()
		{
			Engine.Resetting += () => { _loaded = null; OnGameSaved = OnSaveError = OnGameLoaded = OnLoadError = OnLoadNoData = OnGameDeleted = null; };
		}

		static string PathOf(SavedGameSlotParams slot)
		{
			return Path.Combine(Application.persistentDataPath, "ps4", slot.dirName ?? string.Empty, slot.fileName);
		}

		static void Answer(Action<Messages.PluginMessage> handlers, Messages.MessageType type)
		{
			handlers?.Invoke(new Messages.PluginMessage { type = type });
		}

		public static void SaveGame(byte[] data, SavedGameSlotParams slot, bool useDialogs)
		{
			string path = PathOf(slot);
			byte[] copy = (byte[])data.Clone();
			Engine.Later(() =>
			{
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllBytes(path, copy);
				}
				catch (IOException) { Answer(OnSaveError, Messages.MessageType.OnSaveError); return; }
				Answer(OnGameSaved, Messages.MessageType.OnGameSaved);
			});
		}

		public static void LoadGame(SavedGameSlotParams slot, bool useDialogs)
		{
			string path = PathOf(slot);
			Engine.Later(() =>
			{
				if (!File.Exists(path)) { Answer(OnLoadNoData, Messages.MessageType.OnLoadNoData); return; }
				try { _loaded = File.ReadAllBytes(path); }
				catch (IOException) { Answer(OnLoadError, Messages.MessageType.OnLoadError); return; }
				Answer(OnGameLoaded, Messages.MessageType.OnGameLoaded);
			});
		}

		/// <summary>The bytes of the last successful load.</summary>
		public static byte[] GetLoadedGame() { return _loaded; }

		/// <summary>Removes the slot; a slot that is already absent counts as deleted.</summary>
		public static void Delete(SavedGameSlotParams slot, bool useDialogs)
		{
			string path = PathOf(slot);
			Engine.Later(() =>
			{
				if (File.Exists(path))
					File.Delete(path);
				Answer(OnGameDeleted, Messages.MessageType.OnGameDeleted);
			});
		}
	}
}
