/*
 * Moves a value between 0 and a duration using Unity's frame, unscaled or fixed delta time,
 * multiplied by a scale factor; a negative factor reverses the direction. All stepping goes
 * through InternalTick. Once the value reaches the duration, no tick moves it until Reset, Value
 * or a larger Duration changes things.
 */
using System;
using UnityEngine;

namespace VelveZo.Timing
{
	[Serializable]
	public class Timer
	{
		[SerializeField] private float _value;
		[SerializeField] private float _duration;

		public Timer(float duration)
		{
			_value = 0f;
			_duration = Mathf.Clamp(duration, 0f, float.MaxValue);
		}

		public void Tick(float scaleFactor = 1f)
		{
			InternalTick(Time.deltaTime, scaleFactor);
		}

		public void TickUnscaled(float scaleFactor = 1f)
		{
			InternalTick(Time.unscaledDeltaTime, scaleFactor);
		}

		public void TickFixed(float scaleFactor = 1f)
		{
			InternalTick(Time.fixedDeltaTime, scaleFactor);
		}

		public void ReverseTick(float scaleFactor = 1f)
		{
			InternalTick(-Time.deltaTime, scaleFactor);
		}

		public void ReverseTickUnscaled(float scaleFactor = 1f)
		{
			InternalTick(-Time.unscaledDeltaTime, scaleFactor);
		}

		public void ReverseTickFixed(float scaleFactor = 1f)
		{
			InternalTick(-Time.fixedDeltaTime, scaleFactor);
		}

		public void Reset()
		{
			_value = 0f;
		}

		public void Finish()
		{
			_value = _duration;
		}

		/// <summary>
		/// Example: with duration 2, value 1.9 and a 0.2 step, the value clamps to 2. After that,
		/// even a reverse tick only re-pins it to 2. If Duration was lowered below the value, the
		/// next tick snaps the value to the new duration.
		/// </summary>
		private void InternalTick(float amount, float scaleFactor = 1f)
		{
			if (_value >= _duration)
			{
				Finish ();
				return;
			}

			_value += amount * scaleFactor;
			_value = Mathf.Clamp (_value, 0f, _duration);
		}

		public static implicit operator float(Timer t)
		{
			return t._value;
		}

		public bool IsComplete
		{
			// Exact equality holds because clamping and Finish store the duration itself.
			get { return _value == _duration; }
		}

		public float PercentComplete
		{
			get { return _value / _duration; }
		}

		public float Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = Mathf.Clamp (value, 0f, _duration);
			}
		}

		public float Duration
		{
			get
			{
				return _duration;
			}
			// The current value is not re-clamped here.
			set
			{
				_duration = Mathf.Clamp (value, 0f, float.MaxValue);
			}
		}
	}
}
