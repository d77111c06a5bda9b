using UnityEngine;
using VelveZo.Core.GameInstancing;
using Steamworks;

namespace VelveZo.Save.Steam
{
	/// <summary>
	/// Stores each container as the Steam Cloud file "&lt;container&gt;.nts".
	/// </summary>
	public class SteamSaveAsyncInterface : SaveAsyncInterface
	{
		CallResult<SteamAPICall_t>	_onload;
		CallResult<SteamAPICall_t>	_onsave;
		
		SaveCallback				_saveCallback = null;
		LoadCallback				_loadCallback = null;

		int							_fileSize = 0;

		public SteamSaveAsyncInterface (GameLocalUser user, string container) : base(user, container)
		{
			_onload = new CallResult<SteamAPICall_t>(OnLoad);
			_onsave = new CallResult<SteamAPICall_t>(OnSave);
			_fileSize = SteamRemoteStorage.GetFileSize(_container + ".nts");
		}
		
		public override void LoadAsync<T>(LoadCallback<T> callback)
		{
			// The size is read again so the read covers the file as it is now; a missing file
			// gives 0 bytes.
			_fileSize = SteamRemoteStorage.GetFileSize(_container + ".nts");
			_loadCallback = delegate (bool success, SaveData data) { callback(success, data as T); } ;

			// Gets the file from STEAM.
			SteamAPICall_t c = SteamRemoteStorage.FileReadAsync(_container + ".nts", 0, (uint) _fileSize);
			_onload.Set( c );
		}
		
		public override void SaveAsync<T>(T data, SaveCallback<T> callback)
		{
			_fileSize = SteamRemoteStorage.GetFileSize(_container + ".nts");
			_saveCallback = delegate (bool success) { callback(success); } ;

			// Writes an empty array with the old file's size as the length.
			SteamAPICall_t c = SteamRemoteStorage.FileWriteAsync(_container + ".nts", new byte[0], (uint) _fileSize);
			_onsave.Set( c );
			
			// Reports success at once, before the write result arrives in OnSave.
			_saveCallback(true);
		}
		
		public override void DeleteAsync (DeleteCallback callback)
		{
			bool wasRemoved = SteamRemoteStorage.FileDelete(_container + ".nts");
			callback(wasRemoved);
		}

		void OnLoad( SteamAPICall_t pCallback, bool success)
		{
			// Ignores results from an earlier read that a later call has replaced.
			if( pCallback == _onload.Handle )
			{
				if(success)
				{
					byte[] fileBytes = new byte[_fileSize];
					SteamRemoteStorage.FileReadAsyncComplete( _onload.Handle, fileBytes, (uint)_fileSize );

					// Read bytes are not passed on; the caller always gets an empty SaveData.
					_loadCallback(true, new SaveData());
				} else {
					// Handle error here
					Debug.LogError( "Error Loading data!" );
				}
			}
		}

		void OnSave( SteamAPICall_t pCallback, bool success)
		{
			if( pCallback == _onsave.Handle )
			{
				// Calls the load callback, not the save one; throws if no load has been requested.
				_loadCallback(true, new SaveData());
			}
		}
	}
}
