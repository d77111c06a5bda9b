/*
 * A modal dialog that takes over input by making its own EventSystem current on wake, and restores
 * the previous one when it closes. It survives scene loads and ignores yes/no presses during its
 * first second. Each callback returns whether the dialog should close, and with no callback it
 * closes. Closing hides the UI group and destroys the object one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class MessageScreen : MonoBehaviour {
	public Text headerText;
	public Text messageText;

	public Text yesText;
	public Text noText;

	private ReturnBoolDelegate _onNo;
	private ReturnBoolDelegate _onYes;

	private float _startTime;

	private EventSystem _previousEventSystem;

	// Use this for initialization
	void Awake () {
		_previousEventSystem = EventSystem.current;
		EventSystem.current = GetComponent<EventSystem>();
		GetComponent<UIGroup>().Enable(true);
		_startTime = Time.realtimeSinceStartup;
		DontDestroyOnLoad(gameObject);
	}

	public void Setup(string header, string message, string yes, string no, ReturnBoolDelegate onYes, ReturnBoolDelegate onNo)
	{
		headerText.text = header;
		messageText.text = message;
		yesText.text = yes;
		// noText may be null in single-button layouts.
		if (noText != null) { noText.text = no; }

		_onNo = onNo;
		_onYes = onYes;
    }

	public void TriggerYes()
	{
		// Uses real time, so this guard still works when the time scale is zero.
		if (Time.realtimeSinceStartup - _startTime < 1.0f) { return; }

		bool doDestroy = true;
		if (_onYes != null) { doDestroy = _onYes(); }
		if (doDestroy) { Destroy(); }
	}

	public void TriggerNo()
	{
		if (Time.realtimeSinceStartup - _startTime < 1.0f) { return; }

		bool doDestroy = true;
		if (_onNo != null) { doDestroy = _onNo(); }
		if (doDestroy) { Destroy(); }
	}

	public void Destroy()
	{
		EventSystem.current = _previousEventSystem;
		GetComponent<UIGroup>().Enable(false);
		UnityEngine.Object.Destroy(gameObject, 1.0f);
	}

	public static MessageScreen ShowOKScreen(MessageScreen screenPrefab, string header, string message, string ok, ReturnBoolDelegate onOK)
	{
		var screen = Instantiate(screenPrefab);
		// With a single button, both yes and no run the same callback.
		screen.Setup(header, message, ok, string.Empty, onOK, onOK);
		return screen;
	}

	public static MessageScreen ShowYesNoScreen(MessageScreen screenPrefab, string header, string message, string yes, string no, ReturnBoolDelegate onYes, ReturnBoolDelegate onNo)
	{
		var screen = Instantiate(screenPrefab);
		screen.Setup(header, message, yes, no, onYes, onNo);
		return screen;
	}
}
