/*
 * Stores each container as one file, named the container plus .nts, in Steam remote storage. Load
 * and save start Steam async calls whose results arrive through CallResult handlers. The caller's
 * callback waits in a field until then, so a second call of the same kind before the first
 * completes replaces it. Delete runs synchronously.
 */
namespace VelveZo.Save.iOS
{
	using System.Text;
	using Core;
	using Core.GameInstancing;
	using Steamworks;
	using UnityEngine;

	public class iOSSaveAsyncInterface : SaveAsyncInterface
	{
		private SaveCallback _saveCallback;
		private LoadCallback _loadCallback;
		private CallResult<SteamAPICall_t> _onload;
		private CallResult<SteamAPICall_t> _onsave;
		private int _fileSize;

		public iOSSaveAsyncInterface(GameLocalUser user, string container)
			:base(user, container)
		{
			_onload = new CallResult<SteamAPICall_t>(OnLoad);
			_onsave = new CallResult<SteamAPICall_t>(OnSave);
		}

		public override void LoadAsync<T>(LoadCallback<T> callback)
		{
			_loadCallback = (bool success, SaveData data) => callback(success, data as T);			
			// The size is read first because OnLoad allocates its buffer to exactly this many
			// bytes; a 2048-byte file is read from offset 0 for 2048 bytes.
			_fileSize = SteamRemoteStorage.GetFileSize(_container + ".nts");
			_onload.Set(SteamRemoteStorage.FileReadAsync(_container + ".nts", 0, (uint)_fileSize));
		}

		public override void SaveAsync<T>(T data, SaveCallback<T> callback)
		{
			_saveCallback = (bool success) => callback(success);
			// Data is written as UTF-8 JSON text that includes its type, the same form OnLoad
			// decodes.
			byte[] bytes = Encoding.UTF8.GetBytes(data.SerializeWithType());
			_onsave.Set(SteamRemoteStorage.FileWriteAsync(_container + ".nts", bytes, (uint)bytes.Length));
		}

		public override void DeleteAsync(DeleteCallback callback)
		{
			bool success = SteamRemoteStorage.FileDelete(_container + ".nts");
			callback(success);
		}

		private void OnLoad(SteamAPICall_t pCallback, bool ioFailure)
		{
			byte[] bytes = new byte[_fileSize];
			SaveData loaded = null;
			// Deserialises only when the call did not fail and the full read completed; otherwise
			// loaded stays null and the callback reports false.
			if (!ioFailure && SteamRemoteStorage.FileReadAsyncComplete(pCallback, bytes, (uint)_fileSize))
				loaded = Encoding.UTF8.GetString(bytes).DeserializeWithType<SaveData>();
			_loadCallback(loaded != null, loaded);
		}
		private void OnSave(SteamAPICall_t pCallback, bool ioFailure)
		{
			// Success reflects only the I/O failure flag Steam passes in.
			_saveCallback(!ioFailure);
		}
	}
}
