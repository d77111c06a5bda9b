/*
 * Copies every scaling setting from another CanvasScaler onto this one each frame, in edit mode
 * too, so both canvases scale identically. Nothing is copied while OtherCanvasScaler is unset.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.CanvasScaler))]
[ExecuteInEditMode]
public class MatchCanvasScaler : MonoBehaviour {

	public UnityEngine.UI.CanvasScaler OtherCanvasScaler;

	private UnityEngine.UI.CanvasScaler _canvasScaler;
	void Update() {
		if (OtherCanvasScaler != null) {
			// Cached lazily, and only looked up once a source scaler exists.
			if (_canvasScaler == null) {
				_canvasScaler = GetComponent<UnityEngine.UI.CanvasScaler>();
			}

			_canvasScaler.uiScaleMode = OtherCanvasScaler.uiScaleMode;
			_canvasScaler.scaleFactor = OtherCanvasScaler.scaleFactor;
			_canvasScaler.referencePixelsPerUnit = OtherCanvasScaler.referencePixelsPerUnit;
			_canvasScaler.referenceResolution = OtherCanvasScaler.referenceResolution;
			_canvasScaler.screenMatchMode = OtherCanvasScaler.screenMatchMode;
			_canvasScaler.matchWidthOrHeight = OtherCanvasScaler.matchWidthOrHeight;
			_canvasScaler.physicalUnit = OtherCanvasScaler.physicalUnit;
			_canvasScaler.fallbackScreenDPI = OtherCanvasScaler.fallbackScreenDPI;
			_canvasScaler.defaultSpriteDPI = OtherCanvasScaler.defaultSpriteDPI;
		}
	}
}
