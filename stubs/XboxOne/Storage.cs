// Stand-in for the Xbox One Storage plug-in (connected storage): a container's blobs are files under
// Application.persistentDataPath/xbox/<user id>/<container>/, and every operation answers on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Storage
{
	public enum ConnectedStorageCreationFlags { None }

	public class CreateConnectedStorageOp { public bool Success { get; internal set; } }
	public class SubmitDataMapUpdatesAsyncOp { public bool Success { get; internal set; } }
	public class GetDataMapViewAsyncOp { public bool Success { get; internal set; } }

	public class ContainerContext { public string Name { get; internal set; } }

	public static class StorageManager
	{
		public static void Create() { }
	}

	/// <summary>Blob name to bytes, to submit.</summary>
	public class DataMap
	{
		internal readonly Dictionary<string, byte[]> _buffers = new Dictionary<string, byte[]>();

		public static DataMap Create() { return new DataMap(); }

		public void AddOrReplaceBuffer(string blobName, byte[] data) { _buffers[blobName] = (byte[])data.Clone(); }
	}

	/// <summary>The blobs read by GetAsync.</summary>
	public class DataMapView
	{
		internal readonly Dictionary<string, byte[]> _buffers = new Dictionary<string, byte[]>();

		/// <summary>Null for a blob that was not read.</summary>
		public byte[] GetBuffer(string blobName)
		{
			byte[] data;
			return _buffers.TryGetValue(blobName, out data) ? data : null;
		}
	}

	public class ConnectedStorage
	{
		readonly string _container;
		readonly string _dir;

		ConnectedStorage(int userId, string container)
		{
			_container = container;
			_dir = Path.Combine(Application.persistentDataPath, "xbox", userId.ToString(), container);
		}

		public static void CreateAsync(int userId, string containerName, Action<ConnectedStorage, CreateConnectedStorageOp> callback,
			ConnectedStorageCreationFlags flags, string serviceConfigurationId)
		{
			ConnectedStorage storage = new ConnectedStorage(userId, containerName);
			Engine.Later(() => callback(storage, new CreateConnectedStorageOp { Success = true }));
		}

		/// <summary>Writes every buffer of the map and removes the named blobs, as one update.</summary>
		public void SubmitUpdatesAsync(DataMap updates, string[] blobsToDelete, Action<ContainerContext, SubmitDataMapUpdatesAsyncOp> callback)
		{
			Dictionary<string, byte[]> buffers = new Dictionary<string, byte[]>(updates._buffers);
			Engine.Later(() =>
			{
				bool ok = true;
				try
				{
					Directory.CreateDirectory(_dir);
					foreach (KeyValuePair<string, byte[]> b in buffers)
						File.WriteAllBytes(Path.Combine(_dir, b.Key), b.Value);
					foreach (string name in blobsToDelete)
						File.Delete(Path.Combine(_dir, name));
				}
				catch (IOException) { ok = false; }
				callback(new ContainerContext { Name = _container }, new SubmitDataMapUpdatesAsyncOp { Success = ok });
			});
		}

		/// <summary>Reads the named blobs; fails when one of them is missing.</summary>
		public void GetAsync(string[] blobNames, Action<ContainerContext, GetDataMapViewAsyncOp, DataMapView> callback)
		{
			Engine.Later(() =>
			{
				DataMapView view = new DataMapView();
				bool ok = true;
				try
				{
					foreach (string name in blobNames)
						view._buffers[name] = File.ReadAllBytes(Path.Combine(_dir, name));
				}
				catch (IOException) { ok = false; }
				callback(new ContainerContext { Name = _container }, new GetDataMapViewAsyncOp { Success = ok }, ok ? view : null);
			});
		}
	}
}
