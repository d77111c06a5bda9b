using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Characters{
	/// <summary>
	/// Character profile asset, created from the VelveZo/Character asset menu.
	/// </summary>
	[CreateAssetMenu(menuName="VelveZo/Character")]
	public class Character : ScriptableObject{
		public string localizedCharacterName = string.Empty;
		
		public List<string> GetAnimationList(){
			List<string> result = new List<string>();
			
			return result;
		}
		
		public Character(){}
	}
}
