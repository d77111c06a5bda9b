/*
 * Saves, loads and deletes one PS4 saved-game file named after the container, stored as the UTF-8
 * text produced by SerializeWithType. Each operation stores a one-shot wrapper callback and starts
 * a plugin call. The plugin's completion message reaches OnGameSave, OnGameLoad or OnGameDelete,
 * which invoke the wrapper. The wrapper clears its own field before running the caller's callback,
 * which ends the pending state.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using MiniJSON;
using Sony.PS4.SavedGame;
using VelveZo.Core;
using VelveZo.Core.GameInstancing;

namespace VelveZo.Save.PlayStation4
{
	public class PlayStation4SaveAsyncInterface : SaveAsyncInterface
	{
		SaveCallback _saveCallback = null;
		LoadCallback _loadCallback = null;
		DeleteCallback _deleteCallback = null;

		public PlayStation4SaveAsyncInterface(GameLocalUser user, string container) : base(user, container)
		{
			// Handlers are attached to static plugin events, so every instance receives results
			// for every slot; only the instance with a pending callback answers.
			SaveLoad.OnGameLoaded += OnGameLoad;
			SaveLoad.OnLoadError += OnGameLoad;
			SaveLoad.OnLoadNoData += OnGameLoad;
			
			SaveLoad.OnGameSaved += OnGameSave;
			SaveLoad.OnSaveError += OnGameSave;

			SaveLoad.OnGameDeleted += OnGameDelete;
		}

		public override void SaveAsync<T>(T data, SaveCallback<T> callback)
		{
			string blobsString = data.SerializeWithType();

			byte[] saveData = System.Text.Encoding.UTF8.GetBytes(blobsString);
			// The field is cleared before the caller's callback runs, so a new save started from
			// inside that callback is not wiped out.
			_saveCallback = delegate (bool success) { _saveCallback = null; callback(success); };
			SaveLoad.SaveGame(saveData, CreateParams(), false);
		}

		public override void LoadAsync<T>(LoadCallback<T> callback)
		{
			// The cast gives null when the stored object is not a T.
			_loadCallback = delegate (bool success, SaveData data) { _loadCallback = null; callback(success, data as T); } ;
			SaveLoad.LoadGame(CreateParams(), false);
		}

		public override void DeleteAsync (DeleteCallback callback)
		{
			_deleteCallback = delegate (bool success) { _deleteCallback = null; callback(success); };
			SaveLoad.Delete(CreateParams(), false);
		}

		/// <summary>
		/// This handler only ever reports success, and only while a delete is pending.
		/// </summary>
		void OnGameDelete( Sony.PS4.SavedGame.Messages.PluginMessage msg ) 
		{		
			if (_deleteCallback == null) return;
			Debug.Log( "Deletion Success!" );
			_deleteCallback(true);
		}
		
		
		void OnGameSave( Sony.PS4.SavedGame.Messages.PluginMessage msg ) 
		{
			if (_saveCallback == null) return;
			// An OnGameSaved message means success. Save errors arrive here too and report false.
			if( msg.type == Sony.PS4.SavedGame.Messages.MessageType.OnGameSaved )
			{
				Debug.Log( "Success (Save)" );
				_saveCallback(true);
			}
			else
			{
				Debug.LogError( "Error in SaveGameAsync" + msg.type );
				_saveCallback(false);
			}
		}

		void OnGameLoad( Sony.PS4.SavedGame.Messages.PluginMessage msg ) 
		{
			if (_loadCallback == null) return;
			// Load-error and no-data messages both report false with null data.
			if( msg.type != Sony.PS4.SavedGame.Messages.MessageType.OnGameLoaded )
			{
				Debug.LogError( "Load error! " + msg.type );
				_loadCallback(false, null);
			}
			else
			{
				// Get the data here.
				byte[] rawData = SaveLoad.GetLoadedGame();
				string jsonString = System.Text.Encoding.UTF8.GetString( rawData );
				SaveData loadData = jsonString.DeserializeWithType<SaveData>();

				// Success means the text deserialized to a non-null SaveData.
				_loadCallback(loadData != null, loadData);
				Debug.Log( "Load successful." );
			}

		}

		/// <summary>
		/// Built fresh for each call, with the container as the file name and an empty directory
		/// name.
		/// </summary>
		SaveLoad.SavedGameSlotParams CreateParams()
		{
			return new SaveLoad.SavedGameSlotParams()
			{
				fileName = _container,
				dirName = string.Empty,
				titleId = null,
				userId = 0, // Automatically resolved by the save manager
			};
		}

	}
}
