/*
 * Extension methods that invoke a delegate only when it is non-null, so an event without
 * subscribers can be fired without a check.
 */
using System;

namespace VelveZo.Core{
	public static class ActionHelper {
		
		public static void FireAction(this Action action){
			if(action != null) action();
		}
		
		public static void FireAction<T>(this Action<T> action, T value){
			if(action != null) action(value);
		}
		
		public static void FireAction<T, U>(this Action<T, U> action, T tValue, U uValue){
			if(action != null) action(tValue, uValue);
		}
		
	}
}
