/*
 * Calls a method by name after a wait in real time: InvokeUnscaled starts a coroutine on the
 * behaviour itself, which waits, looks the method up by reflection and calls it.
 */
using System.Collections;
using System.Reflection;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    /// <summary>
    /// Like Invoke, but waits in real time, so it also fires while the game is paused.
    /// </summary>
    public static void InvokeUnscaled(this MonoBehaviour behaviour, string methodName, float time)
    {
        // The coroutine runs on the behaviour, so destroying it or deactivating its GameObject
        // drops the pending call.
        behaviour.StartCoroutine(InvokeRoutine(behaviour, methodName, time));
    }

    static IEnumerator InvokeRoutine(MonoBehaviour behaviour, string methodName, float time)
    {
        yield return new WaitForSecondsRealtime(time);

        // Matches only an instance method, public or not, that takes no parameters.
        MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
        if (method == null)
        {
            Debug.LogError("Trying to Invoke method: " + behaviour.GetType().Name + "." + methodName + " couldn't be called.");
            yield break;
        }

        method.Invoke(behaviour, null);
    }
}
