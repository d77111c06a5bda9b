/*
 * Shows a button prompt for an object and fires OnPressed when it is examined from close range.
 * OnClose makes this the single static currentClose instance, and the next Update then marks it
 * ready. OnExamined acts only when the instance is ready, the static global switch is on, the
 * component and EnableUse flag are on, and every condition holds. After acting, it drops to the
 * Far state and calls the static onExamined hook.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VelveZo.Triggers
{
	public class Interactable : EventSender
	{
		public enum InteractableRange { Far, Nearby, Close }

		public ButtonPrompt buttonPromptPrefab;
		public Transform buttonIconLocator;

		[HideInInspector][SerializeField] private MessageEvent OnPressed = new MessageEvent();
		[HideInInspector][SerializeField] private MessageEvent OnInRange = new MessageEvent();

		public List<NestedTriggerCondition> conditions = new List<NestedTriggerCondition>();

		public float closeRange = 2f;
		public float farRange = 6f;
		public bool startEnabled = true;
		public string label = "???";
		public bool useZForDistance = true;

		private ButtonPrompt _buttonPrompt;
		private InteractableRange _currentRange;
		private bool _isReadyForInteraction;
		private bool _isEnabled = true;
		/// <summary>
		/// Shared by all instances. EnableGlobalUse changes it, and every scene load sets it back
		/// to true.
		/// </summary>
		private static bool _globallyActive = true;

		private static Interactable _currentActive;
		/// <summary>
		/// Only one instance holds this slot at a time; OnClose on another instance replaces it.
		/// </summary>
		private static Interactable _currentClose;

		public static MessageDelegate onExamined;

		public static Interactable currentClose
		{
			get
			{ 
				return _currentClose;
			}
		}

		public static Interactable currentActive
		{
			get
			{ 
				return _currentActive;
			}
		}

		public override List<VelveZoBaseEvent> senders
		{
			get
			{
				return new List<VelveZoBaseEvent> {OnPressed, OnInRange};
			}
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			_globallyActive = true;
		}

		/// <summary>
		/// Registers on every Awake and is never removed.
		/// </summary>
		private void Awake()
		{
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		private void Start()
		{
			// The prompt is created hidden and follows buttonIconLocator when one is set,
			// otherwise this object.
			_buttonPrompt = Instantiate (buttonPromptPrefab);

			if (buttonIconLocator != null)
				_buttonPrompt.SetTargetObject (buttonIconLocator);
			else
				_buttonPrompt.SetTargetObject (transform);

			_buttonPrompt.label = label;
			_buttonPrompt.Deactivate ();

			if (!startEnabled)
				_isEnabled = false;
		}

		private void OnDisable()
		{
			OnFar ();
		}

		private void Update()
		{
			// Readiness waits for the next Update after becoming close, so an examine before that
			// Update does nothing.
			if (_currentClose == this)
				_isReadyForInteraction = true;
		}

		public static void EnableGlobalUse(bool enable)
		{
			_globallyActive = enable;
		}

		public void EnableUse (bool enable) 
		{
			_isEnabled = enable;
			if (!_isEnabled)
				OnFar ();
		}

		public bool IsFacing()
		{
			return true;
		}

		public void SetClose ()
		{
			OnClose ();
		}

		public void OnExamined()
		{
			// Checks both the component's enabled flag and _isEnabled set by EnableUse.
			if (_isReadyForInteraction && _globallyActive && enabled && _isEnabled)
			{
				// An empty conditions list passes, since TrueForAll is true for no items.
				if (conditions.TrueForAll(c => c.isTrue))
				{
					OnPressed.Trigger ();
					// Dropping to Far clears readiness, so a second examine needs another OnClose
					// and Update.
					OnFar ();
					if (onExamined != null)
						onExamined ();
				}
			}
		}

		private void OnFar()
		{
			// OnDisable or EnableUse can reach this point before Start has created the prompt.
			if (_buttonPrompt != null)
				_buttonPrompt.OnFar ();
			
			_currentRange = InteractableRange.Far;
			_isReadyForInteraction = false;
			// Clears the shared slot only if this instance holds it, leaving another close
			// instance in place.
			if (_currentClose == this)
				_currentClose = null;
		}

		private void OnNearby()
		{
			// OnInRange fires only when coming from Far, not when stepping back from Close.
			if (_currentRange == InteractableRange.Far)
				OnInRange.Trigger ();
			
			_buttonPrompt.OnNearby ();
			_currentRange = InteractableRange.Nearby;
			_isReadyForInteraction = false;
			if (_currentClose == this)
				_currentClose = null;
		}

		private void OnClose()
		{
			_buttonPrompt.OnClose ();
			_currentRange = InteractableRange.Close;
			_currentClose = this;
		}

		protected override void OnSetOwners()
		{
			OnPressed.SetOwnerInfo ("OnEnter", this, new Vector3 (25, 0, 0));
			OnInRange.SetOwnerInfo ("OnInRange", this, new Vector3 (25, -25, 0));
		}
	}
}
