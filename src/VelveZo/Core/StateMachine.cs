/*
 * Runs states as a stack. Pushing a state enters it and pauses the states it buries, and updating
 * walks from the top down. Removing pops states until the given one has exited, unpausing the
 * states beneath any popped state that had paused them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace VelveZo.Core
{
	public class StateMachine
	{
		private Stack<State> _states	= new Stack<State>();

		public State currentTopState
		{
			get { return _states.Peek(); }
		}

		public void Update(float delta)
		{
			foreach(State s in _states)
			{
				if (s.isActive)
				{
					s.Update(delta);

					// A state that pauses its predecessors ends the walk, so states below it get
					// no update.
					if (s.pausePrevious)
					{
						break;
					}
				}
				else
				{
					Debug.Log(s + " is not active");
				}
			}
		}

		public void PushState(State state)
		{
			if (state != null)
			{
				if (state.requiredStateMachineType.IsAssignableFrom(GetType()))
				{
					state.SetStateMachine(this);
					_states.Push(state);

					PauseNewlyBuriedStates();

					state.Enter();
				}
				else
				{
					Debug.LogError("State of type '" + state.GetType() + "' not compatible with '" + GetType() + "'.");
				}
			}
		}

		public void RemoveState(State state)
		{
			// Pops from the top down through the given state; if that state is not on the stack,
			// every state is exited.
			while(_states.Count > 0)
			{
				State exit = _states.Pop();
				exit.Exit();

				if(exit.pausePrevious)
				{
					UnpauseFromTop();
				}

				if(exit == state)
				{
					break;
				}
			}
		}

		private void PauseNewlyBuriedStates()
		{
			// Walks top down: the first pausePrevious state is skipped, then each state below is
			// paused up to and including the next pausePrevious one. For example, with top-down
			// New(true), A(false), B(true), C, states A and B are paused and C is left as it is.
			bool reachedLastPausableState = false;
			foreach(State s in _states)
			{
				if(reachedLastPausableState)
				{
					s.Pause();
				}

				if (s.pausePrevious)
				{
					if(reachedLastPausableState)
					{
						break;
					}
					else
					{
						reachedLastPausableState = true;
					}
				}
			}
		}

		private void UnpauseFromTop()
		{
			foreach(State s in _states)
			{
				s.Unpause();

				if (s.pausePrevious)
				{
					break;
				}
			}
		}
	}
}
