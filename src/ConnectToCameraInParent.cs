/*
 * Assigns the nearest Camera on this object or its parents as the canvas's world camera.
 */
using UnityEngine;

public class ConnectToCameraInParent : MonoBehaviour
{
	void Awake()
	{
		Canvas canvas = GetComponent<Canvas>();
		canvas.worldCamera = gameObject.GetComponentInParent<Camera>();
	}

	void Reset()
	{
		Awake();
	}
}
