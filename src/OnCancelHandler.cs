/*
 * Forwards the event system's cancel event, or a direct HandleCancel call, to the
 * Inspector-assigned onCancel UnityEvent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class OnCancelHandler : MonoBehaviour, ICancelHandler
{
    public UnityEvent onCancel;
	
	#region ICancelHandler implementation

    public void OnCancel (BaseEventData data)
    {
        HandleCancel();
    }

    #endregion
    public void HandleCancel()
    {
        onCancel.Invoke();
    }
}
