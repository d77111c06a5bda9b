/*
 * Keeps a LayoutElement's width or height tied to the rect's other dimension by a fixed ratio. The
 * value is recomputed every LateUpdate, in edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(LayoutElement))]
public class DynamicAspectRatioLayout : MonoBehaviour {
	public enum AspectMode {
		HeightControlsWidth,
		WidthControlsHeight
	}
	public AspectMode Mode;
	public float Ratio;

	private LayoutElement _layoutElement;
	private RectTransform _rectTransform;
	void Start() {
		FindComponents();
		UpdateLayout();
	}

	void LateUpdate() {
		FindComponents();
		UpdateLayout();
	}

	/// <summary>
	/// Negative min or preferred values mean unset in Unity layout, so those are left alone; height
	/// 100 with Ratio 1.5 gives width 150, and in the other mode width 150 gives height 100.
	/// </summary>
	void UpdateLayout() {
		if (Mode == AspectMode.HeightControlsWidth) {
			float defaultSize = _rectTransform.rect.height * Ratio;

			if (_layoutElement.minWidth >= 0) _layoutElement.minWidth = defaultSize;
			if (_layoutElement.preferredWidth >= 0) _layoutElement.preferredWidth = defaultSize;
		}
		else if (Mode == AspectMode.WidthControlsHeight) {
			float defaultSize = _rectTransform.rect.width / Ratio;

			if (_layoutElement.minHeight >= 0) _layoutElement.minHeight = defaultSize;
			if (_layoutElement.preferredHeight >= 0) _layoutElement.preferredHeight = defaultSize;
		}
	}

	/// <summary>
	/// Fetched lazily, so LateUpdate still works if the cached references are null.
	/// </summary>
	void FindComponents() {
		if (_layoutElement == null) {
			_layoutElement = GetComponent<LayoutElement>();
		}

		if (_rectTransform == null) {
			_rectTransform = GetComponent<RectTransform>();
		}
	}
}
