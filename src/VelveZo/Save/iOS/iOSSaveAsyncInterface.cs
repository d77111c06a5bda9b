namespace VelveZo.Save.iOS
{
	using Core;
	using Steamworks;
	using UnityEngine;

	public class iOSSaveAsyncInterface : SaveAsyncInterface
	{
		private SaveCallback _saveCallback;
		private LoadCallback _loadCallback;

		public iOSSaveAsyncInterface(GameLocalUser user, string container)
			:base(user, container)
		{
		}

		public override void LoadAsync<T>(LoadCallback<T> callback)
		{
			// Loading always reports failure with no data.
			_loadCallback = (bool success, SaveData data) => callback(success, data as T);			
			_loadCallback(false, null);
		}

		public override void SaveAsync<T>(T data, SaveCallback<T> callback)
		{
			_saveCallback = (bool success) => callback(success);
			// Saving always reports success and stores nothing.
			_saveCallback(true);
		}

		public override void DeleteAsync(DeleteCallback callback)
		{
			// Removes the Steam remote file named after the container plus ".nts"; the result is
			// passed straight back.
			bool success = SteamRemoteStorage.FileDelete(_container + ".nts");
			callback(success);
		}

		private void OnLoad(SteamAPICall_t pCallback, bool success)
		{
		}
		private void OnSave(SteamAPICall_t pCallback, bool success)
		{
		}
	}
}
