/*
 * Setting Text renames the GameObject and fills its label with the same string.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICreditsSection : MonoBehaviour {
	public Text text;
	public string Text {
		set {
			base.gameObject.name = value;
			text.text = value;
		}
	}
}
