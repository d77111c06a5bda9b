using UnityEngine;

public class TitleCard : MonoBehaviour {

	//These are assigned in the Unity inspector
	public UnityEngine.UI.Text chapterNumber;
	public UnityEngine.UI.Text chapterName;

	/// <summary>
	/// Both fields must be assigned in the inspector; a missing reference throws here.
	/// </summary>
	public void SetTextFields(string number, string name){
		chapterNumber.text = number;
		chapterName.text = name;
	}

}
