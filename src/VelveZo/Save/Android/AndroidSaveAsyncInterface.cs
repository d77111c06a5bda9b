/*
 * Saves and loads one container through Steam remote storage, as a file named after the container
 * with a .nts extension. LoadAsync and SaveAsync store the caller's callback, start an async Steam
 * read or write and bind its handle to a CallResult. Steam later calls OnLoad or OnSave, which
 * invoke the stored callback. Data is written as UTF-8 text from SerializeWithType and read back
 * as SaveData, while DeleteAsync deletes at once and calls back synchronously.
 */
using System.Text;
using Steamworks;
using UnityEngine;
using VelveZo.Core;
using VelveZo.Save;
using VelveZo.Core.GameInstancing;

namespace VelveZo.Save.Android
{
    public class AndroidSaveAsyncInterface : SaveAsyncInterface
    {
        CallResult<SteamAPICall_t> _onload; // Calls result
        CallResult<SteamAPICall_t> _onsave; // Calls result

        /// <summary>
        /// One pending callback is kept per direction; a second call before the first completes
        /// replaces it.
        /// </summary>
        SaveCallback _saveCallback;
        LoadCallback _loadCallback;

        /// <summary>
        /// Refreshed at each call, so OnLoad sizes its buffer from the file as it was when the read
        /// started.
        /// </summary>
        int _fileSize;

        public AndroidSaveAsyncInterface(GameLocalUser user, string container) : base(user, container)
        {
            _onload = new CallResult<SteamAPICall_t>(OnLoad);
            _onsave = new CallResult<SteamAPICall_t>(OnSave);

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

            byte[] fileBytes = Encoding.UTF8.GetBytes(data.SerializeWithType());
            SteamAPICall_t handle = SteamRemoteStorage.FileWriteAsync(_container + ".nts", fileBytes, (uint)fileBytes.Length);

            _onsave.Set(handle);
        }

        public override void DeleteAsync(DeleteCallback callback)
        {
            bool success = SteamRemoteStorage.FileDelete(_container + ".nts");

            callback.Invoke(success);
        }

        void OnLoad(SteamAPICall_t pCallback, bool ioFailure)
        {
            // Ignores results whose handle is not the one last set.
            if (pCallback == _onload.Handle)
            {
                if (!ioFailure)
                {
                    byte[] data = new byte[_fileSize];

                    SteamRemoteStorage.FileReadAsyncComplete(_onload.Handle, data, (uint)_fileSize);

                    SaveData loaded = Encoding.UTF8.GetString(data).DeserializeWithType<SaveData>();
                    // Success means the text deserialized to a non-null SaveData.
                    _loadCallback.Invoke(loaded != null, loaded);
                }
                else
                {
                    Debug.LogError("Error Loading data!");
                    _loadCallback.Invoke(false, null);
                }
            }
        }

        void OnSave(SteamAPICall_t pCallback, bool ioFailure)
        {
            if (pCallback == _onsave.Handle)
            {
                _saveCallback.Invoke(!ioFailure);
            }
        }
    }
}
