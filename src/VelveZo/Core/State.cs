/*
 * Base state for StateMachine. Enter and Exit toggle isActive and call the overridable hooks, and
 * Update forwards only while the state is active. Pause and Unpause just call their hooks without
 * touching isActive. Subclasses override pausePrevious to stop states below them from updating,
 * and requiredStateMachineType to limit which machine may hold them.
 */
using UnityEngine;

namespace VelveZo.Core
{
	public class State
	{
		private bool _isActive;
		protected StateMachine _stateMachine;

		public event MessageDelegate onExit;

		public bool isActive{ get { return _isActive; } }

		public virtual bool pausePrevious
		{
			get { return true; }
		}

		public virtual System.Type requiredStateMachineType
		{
			get { return typeof(StateMachine); }
		}

		protected virtual void OnUpdate(float delta)
		{

		}

		protected virtual void OnEnter()
		{

		}

		protected virtual void OnExit()
		{

		}

		protected virtual void OnUnpause()
		{

		}

		protected virtual void OnPause()
		{

		}

		public void SetStateMachine(StateMachine sm)
		{
			_stateMachine = sm;
		}

		public void Update(float delta)
		{
			if (isActive)
			{
				OnUpdate(delta);
			}
		}

		public void Enter()
		{
			_isActive = true;
			OnEnter();
		}

		public void Exit()
		{
			_isActive = false;
			OnExit();
			// Handlers run after OnExit, when isActive is already false.
			if (onExit != null)
			{
				onExit();
			}
		}

		public void Pause()
		{
			OnPause();
		}

		public void Unpause()
		{
			OnUnpause();
		}
	}
}
