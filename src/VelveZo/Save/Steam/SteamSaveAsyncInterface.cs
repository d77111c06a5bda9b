/*
 * Stores one save per container in Steam remote storage as the file container + ".nts", holding
 * the UTF-8 text from SerializeWithType. Load and save start asynchronous Steam calls and register
 * their handles with CallResult objects. Steamworks then calls OnLoad or OnSave, which check the
 * handle and answer the stored callback. Delete is synchronous and calls back before returning.
 */
using System.Text;
using UnityEngine;
using VelveZo.Core;
using VelveZo.Core.GameInstancing;
using Steamworks;

namespace VelveZo.Save.Steam
{
	public class SteamSaveAsyncInterface : SaveAsyncInterface
	{
		/// <summary>
		/// Each CallResult routes its completed call to the matching handler below.
		/// </summary>
		CallResult<SteamAPICall_t>	_onload;
		CallResult<SteamAPICall_t>	_onsave;
		
		SaveCallback				_saveCallback = null;
		LoadCallback				_loadCallback = null;

		/// <summary>
		/// The remote file's byte size, refreshed before each load and save. OnLoad sizes its read
		/// buffer from it, so it must match the file being read.
		/// </summary>
		int							_fileSize = 0;

		public SteamSaveAsyncInterface (GameLocalUser user, string container) : base(user, container)
		{
			_onload = new CallResult<SteamAPICall_t>(OnLoad);
			_onsave = new CallResult<SteamAPICall_t>(OnSave);
			_fileSize = SteamRemoteStorage.GetFileSize(_container + ".nts");
		}
		
		public override void LoadAsync<T>(LoadCallback<T> callback)
		{
			_fileSize = SteamRemoteStorage.GetFileSize(_container + ".nts");
			// Replaces any earlier pending load callback.
			_loadCallback = delegate (bool success, SaveData data) { callback(success, data as T); } ;

			// Gets the file from STEAM.
			SteamAPICall_t handle = SteamRemoteStorage.FileReadAsync(_container + ".nts", 0, (uint) _fileSize);
			_onload.Set( handle );
		}
		
		public override void SaveAsync<T>(T data, SaveCallback<T> callback)
		{
			_fileSize = SteamRemoteStorage.GetFileSize(_container + ".nts");
			_saveCallback = delegate (bool success) { callback(success); } ;

			byte[] fileBytes = Encoding.UTF8.GetBytes(data.SerializeWithType());
			SteamAPICall_t handle = SteamRemoteStorage.FileWriteAsync(_container + ".nts", fileBytes, (uint) fileBytes.Length);
			_onsave.Set( handle );
		}
		
		public override void DeleteAsync (DeleteCallback callback)
		{
			bool wasRemoved = SteamRemoteStorage.FileDelete(_container + ".nts");
			callback(wasRemoved);
		}

		void OnLoad( SteamAPICall_t pCallback, bool ioFailure)
		{
			// Completions for any handle other than the one last set are ignored.
			if( pCallback == _onload.Handle )
			{
				if(!ioFailure)
				{
					byte[] fileBytes = new byte[_fileSize];
					SteamRemoteStorage.FileReadAsyncComplete( _onload.Handle, fileBytes, (uint)_fileSize );

					// A load succeeds only when the bytes decode to a non-null SaveData.
					SaveData loaded = Encoding.UTF8.GetString(fileBytes).DeserializeWithType<SaveData>();
					_loadCallback(loaded != null, loaded);
				} else {
					// Handle error here
					Debug.LogError( "Error Loading data!" );
					_loadCallback(false, null);
				}
			}
		}

		void OnSave( SteamAPICall_t pCallback, bool ioFailure)
		{
			if( pCallback == _onsave.Handle )
			{
				// Reports success unless Steam flagged an I/O failure.
				_saveCallback(!ioFailure);
			}
		}
	}
}
