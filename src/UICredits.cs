using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds credits from a text file, scrolls them up once, then unloads the "Credits" scene.
/// </summary>
public class UICredits : MonoBehaviour {
	public TextAsset CreditsText;
	[Header("Internal References")]
	public CanvasGroup MainCanvasGroup;
	public List<UICreditsSection> SectionPrototypes;
	public GameObject SpacerPrototype;

	[Space]
	public RectTransform DynamicCreditsParent;
	public RectTransform FullCreditsTransform;

	public float ScrollSpeed = 5f;

	IEnumerator Start() {
		// Hide everything
		MainCanvasGroup.alpha = 0f;

		// Build the credits
		BuildCredits(CreditsText.text);

		// Hide prototypes
		foreach (UICreditsSection sectionPrototype in SectionPrototypes) {
			sectionPrototype.gameObject.SetActive(false);
		}
		SpacerPrototype.SetActive(false);

		// Wait for layout so the canvas and credits heights are final before measuring.
		yield return new WaitForEndOfFrame();

		// Get height of canvas rect
		var rt = GetComponent<RectTransform>();
		Debug.Log(rt.rect.height);

		// Move text off-screen
		FullCreditsTransform.anchoredPosition = new Vector2(0f, -rt.rect.height);
		// The text starts one screen below and ends fully above, so it travels screen height plus
		// credits height; e.g. 1000 + 3000 at speed 5 takes 800 seconds.
		float totalDistance = rt.rect.height + FullCreditsTransform.rect.height;

		FullCreditsTransform
			.DOAnchorPos(new Vector2(0f, FullCreditsTransform.rect.height), totalDistance / ScrollSpeed, false)
			.SetEase(Ease.Linear)
			.OnComplete(OnCreditsComplete);

		MainCanvasGroup.DOFade(1f, 0.4f)
			.SetEase(Ease.InOutQuad)
			.SetDelay(0.1f);

		//add back button support
		BackButtonManager.Instance.PushAction(this, CloseCredits);
	}

	void OnCreditsComplete() {
		CloseCredits();
	}

	/// <summary>
	/// Blank or whitespace-only lines become spacers; other lines pick a prototype by leading tab
	/// count.
	/// </summary>
	void BuildCredits(string data) {
		// Start a reader
		var reader = new StringReader(data);

		// Create a prototype for each line
		var line = reader.ReadLine();
		while (line != null) {
			if (string.IsNullOrEmpty(line.Trim())) {
				// Spacer
				var spacer = Instantiate(SpacerPrototype);
				spacer.transform.SetParent(DynamicCreditsParent, true);
			}
			else {
				// Text lines
				var instance = Instantiate(SectionPrototypes[Mathf.Min(SectionPrototypes.Count - 1, GetIndentLevel(line))]);

				instance.transform.SetParent(DynamicCreditsParent, false);

				// Set the text
				instance.Text = line.Trim();
			}

			// Get next line
			line = reader.ReadLine();
		}
	}

	int GetIndentLevel(string line) {
		int indentLevel = 0;
		// Callers pass only lines with non-whitespace text, so a non-tab character is always
		// reached before the end.
		while (line[indentLevel].Equals('\t')) {
			indentLevel++;
		}
		return indentLevel;
	}

	/// <summary>
	/// Also reached through the back button and at scroll end; the back action is removed first so
	/// it cannot fire twice.
	/// </summary>
	public void CloseCredits() {
		// Remove the back action in case we're emulating the back button now
		BackButtonManager.Instance.RemoveAction(this);

		MainCanvasGroup.DOFade(0f, 0.4f)
			.SetEase(Ease.InOutQuad)
			.OnComplete(delegate {
				SceneManager.UnloadSceneAsync("Credits");
			});
	}
}
