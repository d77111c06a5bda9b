/*
 * Stores one save container as a UTF-8 text file in a "save" subfolder of the application's
 * persistent data folder. Saving converts the data to a type-tagged string with SerializeWithType
 * and writes it. Loading reads the whole file back and rebuilds the object with
 * DeserializeWithType. Each transfer blocks until it ends, closes the stream and then reports
 * through the callback. The file path is fixed at construction, and one _data buffer is reused by
 * every save and load on the instance.
 */
using System;
using System.IO;
using System.Text;
using VelveZo.Core;
using UnityEngine;

namespace VelveZo.Save
{
    public class FileSystemSaveAsyncInterface : SaveAsyncInterface
    {
        private byte[] _data;
        private string _path = string.Empty;

        public FileSystemSaveAsyncInterface(string container) : base(null, container)
        {
            // For container "slot1" the file is persistentDataPath/save/slot1.nts; the base
            // receives a null user, so only the container name picks the file.
            _path = Path.Combine(Path.Combine(Application.persistentDataPath, "save"), _container + ".nts");
        }



        public override void SaveAsync<T>(T data, SaveCallback<T> callback)
        {
            // The folder is created on the first save, because a FileStream cannot open a file in
            // a folder that does not exist.
            if (!Directory.Exists(Path.GetDirectoryName(_path))) { Directory.CreateDirectory(Path.GetDirectoryName(_path)); }
            
            // Create makes a new file or truncates an existing one, so the old contents are gone
            // before the new bytes are written.
            var fileStream = new FileStream(_path, FileMode.Create);

            if (fileStream.CanWrite)
            {
                // The string is encoded as UTF-8, the same encoding LoadAsync decodes with before
                // DeserializeWithType<T>.
                string serialized = data.SerializeWithType();
                _data = Encoding.UTF8.GetBytes(serialized);
                
                var userState = new object();
                // Ended here, so the callback runs on the caller's thread once the write is done.
                IAsyncResult result = fileStream.BeginWrite(_data, 0, _data.Length, null, userState);
                fileStream.EndWrite(result);
                {
                    // The stream is closed before the result is reported.
                    fileStream.Close();
                    callback.Invoke(result.IsCompleted);
                }
            }
            else
            {
                Debug.LogError("Could not save file at " + _path);
                fileStream.Close();
                callback.Invoke(false);
            }
        }

        public override void LoadAsync<T>(LoadCallback<T> callback)
        {
            FileStream fileStream = null;

            try
            {
                // OpenOrCreate creates a missing file empty instead of throwing, so the read below
                // then gets zero bytes.
                fileStream = new FileStream(_path, FileMode.OpenOrCreate);
                if (fileStream.CanRead)
                {
                    // The buffer is sized to the whole file so that one read covers all of it.
                    _data = new byte[fileStream.Length];
                    var userState = new object();

                    // Ended here, so the callback runs on the caller's thread once the read is done.
                    IAsyncResult result = fileStream.BeginRead(_data, 0, _data.Length, null, userState);
                    fileStream.EndRead(result);
                    {
                        var dataString = Encoding.UTF8.GetString(_data);

                        T loadedData = dataString.DeserializeWithType<T>();

                        fileStream.Close();

                        callback.Invoke(result.IsCompleted, loadedData);
                    }
                }
                else
                {
                    Debug.Log("Could not load file at " + _path);
                    fileStream.Close();
                    callback.Invoke(false, default(T));
                }
            }
            catch (Exception e)
            {
                // Catches errors raised while opening or reading, and also one thrown by the
                // callback, which then runs a second time with no data.
                Debug.Log("Could not load file at " + _path + "\n\n" + e.Message + "\n" + e.StackTrace);
                if (fileStream != null) fileStream.Close();
                callback.Invoke(false, default(T));
            }
        }

        public override void DeleteAsync(DeleteCallback callback)
        {
            // The callback is given true once Delete returns; an exception from Delete propagates,
            // and the callback is not called.
            File.Delete(_path);
            callback.Invoke(true);
        }
    }
}
