/*
 * Looks up character profiles by entry id in a singleton database. GetCharacter returns null when
 * the id is missing, when the entry has no profile, or when the profile is not a T.
 */
using UnityEngine;
using VelveZo.Core;
using VelveZo.Core.Database;

namespace VelveZo.Characters{
	public class CharacterDatabase : SingletonDatabase<CharacterEntry>{
		private static CharacterDatabase _main = null;
		public static CharacterDatabase main{
			get{ return getMain<CharacterDatabase>(ref _main); }
		}
		
		public T GetCharacter<T>(string id) where T : Character{
			CharacterEntry entry = GetEntry(id);
			if(entry != null && entry.characterProfile != null){
				return entry.characterProfile as T;
			}
			
			return null;
		}
	}
	
	[System.Serializable]
	public class CharacterEntry : DatabaseEntry{
		public Character characterProfile;
		public bool showName = true;
	}
}
