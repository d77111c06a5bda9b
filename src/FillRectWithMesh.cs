/*
 * Scales and positions this object so the combined x/y bounds of its child skinned meshes fit
 * inside the parent RectTransform's rect. Setup runs every frame through Update, in edit mode too.
 * It reads the parent's pivot as alignment anchors, then writes localScale and localPosition. It
 * changes nothing when the parent has no RectTransform. The mesh bounds are computed at Start and
 * on the first Setup, then kept. RalraniaCharacterPoseSlot sets flip and calls Setup right after
 * reparenting a character.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FillRectWithMesh : MonoBehaviour {
	private bool _boundsSet;
	private Bounds _meshBounds;
	public bool flip;
	public bool preserveAspect = true;

	[Range(0f, 1f)]
	public float scaleModifier = 1f;
	/// <summary>
	/// Copied from the parent's pivot by SetAnchors. At 0 the leftover space goes to the far side,
	/// so the mesh hugs the left or bottom edge; 1 hugs the right or top, and 0.5 centres it.
	/// </summary>
	private float _xAnchor = 0.5f;
	private float _yAnchor;

	private void Start() {
		SetAnchors();
		SetBounds();
	}

	private void Update() {
		Setup();
	}

	public void Setup() {
		if (!_boundsSet)
		{
			SetBounds();
			_boundsSet = true;
		}
		SetAnchors();
		if (transform.parent == null
		    || transform.parent.gameObject.GetComponent<RectTransform>() == null) {
			return;
		}
		var parentRect = transform.parent.gameObject.GetComponent<RectTransform>();
		// Example: a 400x300 rect and mesh bounds of 2x1 give 200 and 300; preserveAspect keeps
		// the smaller, 200, for both axes, and a scaleModifier of 0.5 then makes it 100.
		var scaleX = parentRect.rect.width / _meshBounds.size.x;
		var scaleY = parentRect.rect.height / _meshBounds.size.y;
		var scaleZ = 1f;
		if (preserveAspect) {
			if (scaleX > scaleY) {
				scaleX = scaleY;
			} else {
				scaleY = scaleX;
			}
		}
		
		scaleX *= scaleModifier;
		scaleY *= scaleModifier;
		scaleZ *= scaleModifier;
		transform.localScale = new Vector3(flip ? -scaleX : scaleX, scaleY, scaleZ);
		// Uses the signed localScale, so the mesh centre is mirrored along x when flip is on.
		var center = new Vector3(_meshBounds.center.x * transform.localScale.x, _meshBounds.center.y * transform.localScale.y, _meshBounds.center.z * transform.localScale.z);
		if (preserveAspect)
		{
			var scaledWidth = _meshBounds.size.x * scaleX;
			var scaledHeight = _meshBounds.size.y * scaleY;
			var offset = Vector3.zero;
			// Continuing the example, a scaled width of 200 leaves 100 on each side. Pivot x 0.5
			// gives an offset of 0, while pivot 0 gives 100, which is subtracted below and moves
			// the mesh onto the rect's left edge.
			offset.x = Mathf.Lerp((parentRect.rect.width - scaledWidth) / 2f, -(parentRect.rect.width - scaledWidth) / 2f, _xAnchor);
			offset.y = Mathf.Lerp((parentRect.rect.height - scaledHeight) / 2f, -(parentRect.rect.height - scaledHeight) / 2f, _yAnchor);
			center += offset;
		}
		transform.localPosition = new Vector3(
			flip ? parentRect.rect.center.x : parentRect.rect.center.x,
			parentRect.rect.center.y) - center;
	}

	private void SetAnchors() {
		if (transform.parent != null && transform.parent.GetComponent<RectTransform>() != null) {
			_xAnchor = transform.parent.GetComponent<RectTransform>().pivot.x;
			_yAnchor = transform.parent.GetComponent<RectTransform>().pivot.y;
		}
	}

	private void SetBounds() {
        // Starts as a zero-size box at the origin, so the result always contains the origin. Only
        // x and y are widened; z stays zero, and renderers without a sharedMesh are skipped.
        _meshBounds = new Bounds(Vector3.zero, Vector3.zero);
		var min = _meshBounds.min;
		var max = _meshBounds.max;
        var meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
        for (var i = 0; i < meshes.Length; i++) {
			if (meshes[i].sharedMesh == null) {
				continue;
			}
			var tempBounds = meshes[i].sharedMesh.bounds;
			if (tempBounds.min.x < min.x) {
				min.x = tempBounds.min.x;
			}
			if (tempBounds.min.y < min.y) {
				min.y = tempBounds.min.y;
			}
			if (tempBounds.max.x > max.x) {
				max.x = tempBounds.max.x;
			}
			if (tempBounds.max.y > max.y) {
				max.y = tempBounds.max.y;
			}
		}
		_meshBounds.SetMinMax(min, max);
	}
}
