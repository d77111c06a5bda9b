using Steamworks;
using UnityEngine;
using VelveZo.Save;
using VelveZo.Core.GameInstancing;

namespace VelveZo.Save.Android
{
    public class AndroidSaveAsyncInterface : SaveAsyncInterface
    {
        CallResult<SteamAPICall_t> _onload; // Calls result
        CallResult<SteamAPICall_t> _onsave; // Calls result

        SaveCallback _saveCallback;
        LoadCallback _loadCallback;

        int _fileSize;

        public AndroidSaveAsyncInterface(GameLocalUser user, string container) : base(user, container)
        {
            _onload = new CallResult<SteamAPICall_t>(OnLoad);
            _onsave = new CallResult<SteamAPICall_t>(OnSave);

            // The size is read here and again before each operation, since the remote file can
            // change between calls.
            _fileSize = SteamRemoteStorage.GetFileSize(_container + ".nts");
        }

        public override void LoadAsync<T>(LoadCallback<T> callback)
        {
            _fileSize = SteamRemoteStorage.GetFileSize(_container + ".nts");
            _loadCallback = (success, data) =>
            {
                callback.Invoke(success, data as T);
                return;
            };

            // Reads the whole file from offset 0, using the size just queried.
            SteamAPICall_t handle = SteamRemoteStorage.FileReadAsync(_container + ".nts", 0, (uint)_fileSize);

            _onload.Set(handle);
        }

        public override void SaveAsync<T>(T data, SaveCallback<T> callback)
        {
            _fileSize = SteamRemoteStorage.GetFileSize(_container + ".nts");
            _saveCallback = (success) =>
            {
                callback.Invoke(success);
                return;
            };

            SteamAPICall_t handle = SteamRemoteStorage.FileWriteAsync(_container + ".nts", new byte[0], (uint)_fileSize);

            _onsave.Set(handle);

            _saveCallback.Invoke(true);
        }

        public override void DeleteAsync(DeleteCallback callback)
        {
            // The delete is synchronous, so the callback runs before this method returns.
            bool success = SteamRemoteStorage.FileDelete(_container + ".nts");

            callback.Invoke(success);
        }

        void OnLoad(SteamAPICall_t pCallback, bool success)
        {
            // Ignores results whose handle differs from the latest request.
            if (pCallback == _onload.Handle)
            {
                if (success)
                {
                    // The buffer is sized from the file size captured when the request was made.
                    byte[] data = new byte[_fileSize];

                    SteamRemoteStorage.FileReadAsyncComplete(_onload.Handle, data, (uint)_fileSize);

                    _loadCallback.Invoke(true, new SaveData());
                }
                else
                {
                    Debug.LogError("Error Loading data!");
                }
            }
        }

        void OnSave(SteamAPICall_t pCallback, bool success)
        {
            if (pCallback == _onsave.Handle)
            {
                _loadCallback.Invoke(true, new SaveData());
            }
        }
    }
}
