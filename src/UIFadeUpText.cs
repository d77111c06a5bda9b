/*
 * When Start runs, sets the attached Text's alpha to zero and fades it back to full over Time
 * seconds, after Delay seconds, keeping its color.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


[RequireComponent (typeof (Text))]
public class UIFadeUpText : MonoBehaviour
{
	public float Delay;
	public float Time;

	// Use this for initialization
	private void Start ()
	{
		Text TextObject = gameObject.GetComponent<Text> ();
		TextObject.color = new Color (TextObject.color.r, TextObject.color.g, TextObject.color.b, 0f);

		TextObject.DOFade (1f, Time).SetEase (Ease.InOutQuad).SetDelay (Delay);
	}
}
