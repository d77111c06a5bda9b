/*
 * Keeps a text prompt on a target transform, turned to face the main camera, and sets its
 * animator's proximity level.
 */
using UnityEngine;
using UnityEngine.UI;
using VelveZo.CameraRig;

public class ButtonPrompt : MonoBehaviour {

	private Transform _targetObject;
	private Text _labelObj;

	public string label { get {return _labelObj.text;} set {_labelObj.text = value;} }
	
	void Awake()
	{
        _labelObj = GetComponentInChildren<Text>();
    }
	
	// Use this for initialization
	void Start ()
	{
		CameraRig.onAfterCameraUpdate += AfterCameraUpdate;
		// Also runs right away so the prompt is placed before the rig's first update.
		AfterCameraUpdate();
	}

	void OnDestroy()
	{
		CameraRig.onAfterCameraUpdate -= AfterCameraUpdate;
	}

	void AfterCameraUpdate()
	{
		if (_targetObject != null)
		{
			transform.position = _targetObject.position;
			if (Camera.main != null) { transform.rotation = Quaternion.LookRotation( Camera.main.transform.forward ); }
		}
	}

	void LateUpdate()
	{
		// With no active camera rig, the follow step runs every LateUpdate instead of from the
		// rig's event.
		if (CameraRig.current == null)
		{
			AfterCameraUpdate();
		}
	}

	public void SetTargetObject(Transform t)
	{
		_targetObject = t;
	}

	/// <summary>
	/// Proximity ranks: far is 0, nearby is 1 and close is 2.
	/// </summary>
	public void OnFar()
	{
		GetComponent<Animator>().SetInteger("ProximityRank", 0);
	}
	public void OnNearby()
	{
		GetComponent<Animator>().SetInteger("ProximityRank", 1);
	}
	public void OnClose()
	{
		GetComponent<Animator>().SetInteger("ProximityRank", 2);
	}

	public void Deactivate(){
	}
}
