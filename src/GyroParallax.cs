/*
 * Moves this object away from its starting local position by the device accelerometer's x and y,
 * smoothed each frame and multiplied per axis by scale, which gives a tilt parallax.
 */
using UnityEngine;

public class GyroParallax : MonoBehaviour
{
    public Vector2 scale = Vector2.zero;
    public Vector3 testGravity = Vector3.down;
    private Vector3 _startPos = Vector3.zero;
	private Vector3 _currentGravity = Vector3.down;

	private void Start()
    {
		_startPos = transform.localPosition;
    }

    private void Update()
    {
		_currentGravity = Vector3.Lerp(_currentGravity, Input.acceleration, Time.deltaTime * 10f);
		var yDirOffset = _currentGravity.y * scale.y;
		var xDirOffset = _currentGravity.x * scale.x;
        transform.localPosition = _startPos + new Vector3(xDirOffset, yDirOffset);
    }
}
