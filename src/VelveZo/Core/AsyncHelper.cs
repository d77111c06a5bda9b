/*
 * Runs coroutines on one lazily created singleton behaviour, so static code can start them without
 * a MonoBehaviour of its own. A coroutine started with a non-empty tag is listed under that tag,
 * so a whole tag, or every tagged coroutine, can be stopped at once. Wrapper routines wait for a
 * routine, a yield instruction or a WWW request and then invoke a callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

namespace VelveZo.Core{
	public class AsyncHelper : SingletonBehaviour{
		private static AsyncHelper _main = null;
		private static AsyncHelper main{
			get{
				if(_main == null){
					getMain<AsyncHelper>(ref _main, true, true, true);
				}
				
				return _main;
			}
		}
	
		/// <summary>
		/// Lists are cleared only by the stop methods, never when a coroutine finishes on its own.
		/// </summary>
		private Dictionary<string, List<Coroutine>> _coroutines = new Dictionary<string, List<Coroutine>>();
		
		private Coroutine _BaseStartCoroutine(IEnumerator routine, string tag=""){
			Coroutine crt = base.StartCoroutine(routine);
			if(!string.IsNullOrEmpty(tag)){
				if(!_coroutines.ContainsKey(tag)) _coroutines.Add(tag, new List<Coroutine>());
				_coroutines[tag].Add(crt);
			}
			
			return crt;
		}
		
		/// <summary>
		/// The inner routine is listed under the tag as well as this wrapper. Stopping the tag
		/// therefore stops both, and the callback does not run.
		/// </summary>
		private IEnumerator _RunAndCallback(IEnumerator coroutine, Action callback, string tag=""){
			if(coroutine != null){
				// A null routine goes straight to the callback.
				yield return _BaseStartCoroutine(coroutine, tag);
			}
			
			if(callback != null){
				callback();
			}
		}

		private IEnumerator _RunAndCallback<T>(T coroutine, Action<T> callback) where T : YieldInstruction{
			yield return coroutine;

			if(callback != null){
				callback(coroutine);
			}
		}

		/// <summary>
		/// Once the request finishes, success is reported as error being null.
		/// </summary>
		private IEnumerator _RunAndCallback(WWW request, Action<bool> callback){
			yield return request;
			ActionHelper.FireAction(callback, request.error == null);
		}

		private void _StopCoroutine(IEnumerator routine){
			base.StopCoroutine(routine);
		}
		
		private void _StopCoroutine(Coroutine routine){
			base.StopCoroutine(routine);
		}

		public static Coroutine StartCoroutine(IEnumerator routine){
			return main._BaseStartCoroutine(routine);
		}
		
		/// <summary>
		/// A call that passes only a routine binds to the overload above, which adds no tag.
		/// </summary>
		public static Coroutine StartCoroutine(IEnumerator routine, string tag=""){
			return main._BaseStartCoroutine(routine, tag);
		}
		
		public static Coroutine StartCoroutine<T>(T coroutine, Action<T> callback=null, string tag="") where T : YieldInstruction{
			return main._BaseStartCoroutine(main._RunAndCallback<T>(coroutine, callback), tag);
		}
		
		public static Coroutine StartCoroutine(YieldInstruction coroutine, Action callback=null, string tag=""){
			// Adapts a callback that takes no argument to the generic wrapper.
			return main._BaseStartCoroutine(main._RunAndCallback<YieldInstruction>(coroutine, c => ActionHelper.FireAction(callback)), tag);
		}
		
		public static Coroutine StartCoroutine(IEnumerator coroutine, Action callback, string tag=""){
			return main._BaseStartCoroutine(main._RunAndCallback(coroutine, callback), tag);
		}

		public static void StopCoroutine(IEnumerator routine){
			main._StopCoroutine(routine);
		}
		
		public static void StopCoroutine(Coroutine routine){
			main._StopCoroutine(routine);
		}
		
		public static void StopCoroutinesWithTag(string tag){
			if(main._coroutines.ContainsKey(tag)){
				foreach(Coroutine crt in main._coroutines[tag]){
					if(crt != null) StopCoroutine(crt);
				}
				// The tag's key stays in the dictionary, now with an empty list.
				main._coroutines[tag].Clear();
			}
		}
		
		/// <summary>
		/// Stops only tagged coroutines, because untagged ones are never recorded.
		/// </summary>
		public static void StopCoroutines(){
			foreach(List<Coroutine> coroutineList in main._coroutines.Values){
				foreach(Coroutine crt in coroutineList){
					if(crt != null) StopCoroutine(crt);
				}
			}
			main._coroutines.Clear();
		}

		public static void StartWWW(WWW request, Action<bool> callback){
			main._BaseStartCoroutine(main._RunAndCallback(request, callback));
		}
	}
}
