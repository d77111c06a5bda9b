using UnityEngine;
using System.Collections;

[RequireComponent(typeof(RectTransform))]
public class AnimateRectToRect : MonoBehaviour {
	public RectTransform targetTransform;
	private RectTransform _rect;

	public bool size = true;
	public bool position = true;

	void Awake() {
		_rect = GetComponent<RectTransform>();
	}

	/// <summary>
	/// Start runs as a coroutine so the copy can repeat one frame later, after layout has run once.
	/// </summary>
	IEnumerator Start() {
		_rect.anchoredPosition = targetTransform.anchoredPosition;

		yield return null;
		// Do it twice for reasons
		_rect.anchoredPosition = targetTransform.anchoredPosition;
		_rect.pivot = targetTransform.pivot;
		_rect.anchorMin = targetTransform.anchorMin;
		_rect.anchorMax = targetTransform.anchorMax;
	}

	void Update() {
		// Easing only runs while the two rects or their positions differ; a null target stops all following.
		if (targetTransform != null && (targetTransform.rect != _rect.rect || targetTransform.anchoredPosition != _rect.anchoredPosition)) {
			if (position) {
				// The step factor is 20 times the frame time, so at 60 fps each frame covers about
				// a third of the remaining gap.
				_rect.anchoredPosition = Vector2.Lerp(_rect.anchoredPosition, targetTransform.anchoredPosition, Time.deltaTime * 20);
			}

			if (size) {
				_rect.sizeDelta = Vector2.Lerp(_rect.sizeDelta, targetTransform.sizeDelta, Time.deltaTime * 20);
			}
		}
	}
}
