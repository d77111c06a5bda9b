/*
 * Input module that moves the UI selection with two named axes and sends submit and cancel from
 * named buttons to the selected object. Each Process call handles movement first, then the
 * buttons. A move fires once per push, and the stick must fall back inside the dead zone before
 * the next move.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
//vec2 movement for UI
public class UIInputModule : BaseInputModule
{
    /// <summary>
    /// A move needs a magnitude above 0.5 (squared 0.25), and dropping below 0.4 re-arms it, so a
    /// stick held at 0.45 never repeats.
    /// </summary>
    const float DEAD_ZONE = 0.4f;
    bool _axisReadyForInput = true;

    public string horizontalAxis = string.Empty;
    public string verticalAxis = string.Empty;
    public string submitButton = string.Empty;
    public string cancelButton = string.Empty;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void ActivateModule()
    {
        base.ActivateModule();
        // The selection resets to the first selected object each time the module activates.
        eventSystem.SetSelectedGameObject(eventSystem.firstSelectedGameObject);
        Debug.Log("BAD");
    }

    public override void Process()
    {
        ProcessUIMovement();
        ProcessConfirmAndCancel();
    }

    private void ProcessUIMovement()
    {
        // Movement is handled only when the selected object is a Selectable.
        if (eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.GetComponent<UnityEngine.UI.Selectable>() != null)
        {
            Vector2 input = new Vector2(Input.GetAxis(horizontalAxis), Input.GetAxis(verticalAxis));

            if (_axisReadyForInput)
            {
                if (input.sqrMagnitude > 0.25f)
                {
                    // The 0.1 dead zone here decides the move direction from the raw axis values.
                    AxisEventData ped = GetAxisEventData(input.x, input.y, 0.1f);
                    ExecuteEvents.Execute<IMoveHandler>(eventSystem.currentSelectedGameObject, ped, ExecuteEvents.moveHandler);
                    _axisReadyForInput = false;
                }
            }
            else
            {
                if (input.sqrMagnitude < DEAD_ZONE * DEAD_ZONE)
                    _axisReadyForInput = true;
            }
        }
    }

    private void ProcessConfirmAndCancel()
    {
        if (Input.GetButtonDown(submitButton))
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
        if (Input.GetButtonDown(cancelButton))
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.cancelHandler);
    }
}
