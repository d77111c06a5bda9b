/*
 * Saves and loads one JSON blob per container through Xbox connected storage. Each operation first
 * opens the container asynchronously for the user's local index, or -1 when there is no user, then
 * chains a second async step. A save serialises the data with its type and submits it under the
 * key default_blob; a load reads that key back and deserialises it. Each failure along the chain
 * is logged and calls back with false, and delete works by saving an empty SaveData over the blob.
 */
namespace VelveZo.Save.XboxOne
{
	using Core;
	using Core.GameInstancing;
	using Storage;
	using UnityEngine;

	public class XboxOneSaveAsyncInterface : SaveAsyncInterface
	{
		/// <summary>
		/// Holds the bytes of the most recent save; only OnSaveGotStorage writes it.
		/// </summary>
		byte[] saveBytes;


		public XboxOneSaveAsyncInterface(GameLocalUser user, string container)
			:base(user, container)
		{
		}

		public override void LoadAsync<T>(LoadCallback<T> callback)
		{
			int userIndex = _user == null ? -1 : _user.localId;
			ConnectedStorage.CreateAsync(userIndex, _container, (ConnectedStorage storage, CreateConnectedStorageOp op) => OnLoadGotStorage(storage, op, callback),
				ConnectedStorageCreationFlags.None, null);
		}

		public override void SaveAsync<T>(T data, SaveCallback<T> callback)
		{
			int userIndex = _user == null ? -1 : _user.localId;
			ConnectedStorage.CreateAsync(userIndex, _container, (ConnectedStorage storage, CreateConnectedStorageOp op) => OnSaveGotStorage(data, storage, op, callback), 
				ConnectedStorageCreationFlags.None, null);
		}

		public override void DeleteAsync(DeleteCallback callback)
		{
			// Deletion overwrites the blob with a fresh SaveData rather than removing the
			// container, so a later load finds that default data.
			SaveAsync(new SaveData(), (success) => callback(success));
		}
		
		void OnSaveGotStorage<T>(T saveData, ConnectedStorage storage, CreateConnectedStorageOp op, SaveCallback<T> callback) where T : SaveData
		{
			if (!op.Success)
			{
				Debug.LogError("Error in SaveAsync (CreateAsync)");
				callback(false);
				return;
			}

			// containerName is restored from the container on load.
			string json = JsonUtilityExtension.SerializeWithType(saveData);
			saveBytes = System.Text.Encoding.UTF8.GetBytes(json);
			
			DataMap map = DataMap.Create();
			map.AddOrReplaceBuffer("default_blob", saveBytes);
			// Passes an empty list of blobs to delete, so only default_blob is added or replaced.
			storage.SubmitUpdatesAsync(map, new string[0], (ContainerContext newContext, SubmitDataMapUpdatesAsyncOp submitOp) => OnSaveSubmitUpdates(newContext, submitOp, callback));
		}

		void OnSaveSubmitUpdates<T>(ContainerContext context, SubmitDataMapUpdatesAsyncOp op, SaveCallback<T> callback) where T : SaveData
		{
			if (op.Success)
			{
				Debug.Log("Save successful.");
				callback(true);
			}
			else
			{
				Debug.LogError("Error in SaveAsync (SubmitUpdatesAsync)");
				callback(false);
			}
		}

		void OnLoadGotStorage<T>(ConnectedStorage storage, CreateConnectedStorageOp op, LoadCallback<T> callback) where T : SaveData
		{
			if (!op.Success)
			{
				Debug.LogError("Error in LoadAsync (CreateAsync)");
				callback(false, null);
				return;
			}
			
			// Requests only default_blob; the result arrives in OnLoadGotAsync.
			storage.GetAsync(new string[]{"default_blob"}, (ContainerContext context, GetDataMapViewAsyncOp mapOp, DataMapView mapView) => OnLoadGotAsync(context, mapOp, mapView, callback));
		}

		void OnLoadGotAsync<T>(ContainerContext context, GetDataMapViewAsyncOp op, DataMapView mapView, LoadCallback<T> callback) where T : SaveData
		{
			if (!op.Success)
			{
				Debug.LogError("Error in LoadAsync (GetAsync)");
				callback(false, null);
				return;
			}
			
			T data = null;
			try 
			{
				byte[] bytesLoaded = mapView.GetBuffer("default_blob");
				string json = System.Text.Encoding.UTF8.GetString(bytesLoaded);
				data = JsonUtilityExtension.DeserializeWithType<T>(json);
				// If deserialisation yields null, this assignment throws, and the catch below
				// reports the load as failed.
				data.containerName = context.Name;
			}
			catch (System.Exception e)
			{
				Debug.LogError("Load exception thrown - load process\n" + e.Message + "\n" + e.StackTrace);
				callback(false, null);
				return;
			}
			
			// don't put this statement in the try block or you'll blow up the loop calls
			callback(true, data);
			
			// Logged after the callback, so it appears only if the callback returns without
			// throwing.
			Debug.Log("Load successful.");
		}
	}
}
