/*
 * Plays a NightDraft script by registering one handler per node type with the base player in the
 * constructor. Line, wait and choice nodes start coroutines on "game" through AsyncHelper and hand
 * them to RunCoroutine. A line plays through the game instance, waits for its completion callback,
 * then hides the speech bubble unless the next node is a line by the same character. A choice
 * shows the options, waits for a pick, records it in static properties and through the game
 * instance, and pushes the picked option's children so the script continues down that branch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using VelveZo.NightDraft;
using VelveZo.Core.GameInstancing;
using VelveZo.Core;
using VelveZo;

public class RalraniaNightDraftPlayer : NightDraftBasePlayer
{
    /// <summary>
    /// Set by the game instance's line-complete callback and cleared by _WaitForLineSkip once seen;
    /// one flag serves every line this player runs.
    /// </summary>
    bool _lineComplete = false;

    public RalraniaNightDraftPlayer(NightDraft nDraft, NightDraftDirector director, Action<string> onEnd) : base(nDraft, director, onEnd)
    {
        RegisterNodeTypeFunction<NightDraftLine>(PlayLine);
        RegisterNodeTypeFunction<NightDraftGoTo>(GoTo);
        RegisterNodeTypeFunction<NightDraftRemember>(Remember);
        RegisterNodeTypeFunction<NightDraftSetValue>(SetValue);
        RegisterNodeTypeFunction<NightDraftEndpoint>(TriggerEndpoint);
        RegisterNodeTypeFunction<NightDraftStageDirection>(ExecuteStageDirection);
        RegisterNodeTypeFunction<NightDraftChoice>(InitiateChoice);
        RegisterNodeTypeFunction<NightDraftIf>(PushIfObject);
        RegisterNodeTypeFunction<NightDraftWait>(Wait);
    }

    private static string _latestScript = string.Empty;
    /// <summary>
    /// The getter turns a null backing value into an empty string, so readers never get null.
    /// </summary>
    public static string latestScript
    {
        get {
            if (string.IsNullOrEmpty(_latestScript)) {
                return string.Empty;
            }
            return _latestScript;
        }
        private set {
            _latestScript = value;
        }
    }

    /// <summary>
    /// Set when a choice starts; the option is -1 while the choice is pending, then the chosen
    /// option's id.
    /// </summary>
    public static int latestNightDraftChoice { get; private set; }
    public static int latestNightDraftChoiceOptionSelected { get; private set; }

    protected override void OnReachedEnd()
    {
    }

    /// <summary>
    /// Implementation of NightDraftGoTo node
    /// </summary>
    protected virtual void GoTo(NightDraftGoTo goToObject)
    {
        GoToTag(goToObject.tag);
    }
    
    /// <summary>
    /// Implementation of NightDraftLine node
    /// </summary>
    protected virtual void PlayLine(NightDraftLine lineObject)
    {
        RunCoroutine(AsyncHelper.StartCoroutine(_PlayLine(lineObject), "game"));
       
    }

    private IEnumerator _PlayLine(NightDraftLine lineObject)
    {
        // The linked-list node gives access to the next script object for the same-speaker check.
        LinkedListNode<NightDraftObject> node = draft.GetObjectForID(lineObject.id);

        RalraniaGameInstance.current.PlayLine(lineObject.line, OnLineComplete);

        yield return AsyncHelper.StartCoroutine(_WaitForLineSkip(), "game");


        // if node.next is a line, and lineObject.line and node.next.speaker are the same, then just CONTINUE instead of doing this.

        if(node.Next != null 
            && node.Next.Value.GetType() == typeof(NightDraftLine) 
            && ((node.Next.Value as NightDraftLine).line != null)
            && ((lineObject.line != null)) 
            && (node.Next.Value as NightDraftLine).line.character == lineObject.line.character)
        {
            // Ending here skips the bubble hide, leaving the current bubble on screen for the same
            // character's next line.
            yield break;
        }

        if(RalraniaGameInstance.current.shotManager.currentShot != null
            && RalraniaGameInstance.current.shotManager.currentShot.hasCurrentBubble)
        {
            RalraniaGameInstance.current.shotManager.currentShot.HideCurrentBubble();
            yield return new WaitForSeconds(0.1f); // extra time to roll the bubble off of the screen and hide it
        }
    }

    private void OnLineComplete()
    {
        _lineComplete = true;
    }

    private IEnumerator _WaitForLineSkip()
    {
        yield return null; // wait a frame.. we don't want our choices to immediately pop up while we're still tapping
        yield return null; // wait another frame, for good measure.
        while (!_lineComplete)
        {
            yield return null; // wait until the dialogue is skipped
            // or finishes.
        }
        // Clearing the flag stops a stale true from letting the next line's wait pass at once.
        _lineComplete = false;
        yield return null; // wait one last frame before letting this 
        // dialogue continue
    }

    /// <summary>
    /// Implementation of NightDraftRemember node
    /// </summary>
    protected virtual void Remember(NightDraftRemember remember)
    {
        Debug.Log("remembering: " + remember.variableReference.bankID + "."
                  + remember.variableReference.variableID + ": " + remember.variableReference.text);
        // When no dependency bank has the referenced ID, the draft's own variable bank is used;
        // the variable is then set to true.
        var bank = draft.GetVariableBankDependency(remember.variableReference.bankID);
        GameInstance.current.variables.SetState(bank == null ? draft.variableBank : bank, 
                                                            remember.variableReference.variableID, true);
    }

    /// <summary>
    /// Implementation of NightDraftSetValue node
    /// </summary>
    protected virtual void SetValue(NightDraftSetValue setVal)
    {
        Debug.Log("remembering: " + setVal.variableReference.bankID + "."
                  + setVal.variableReference.variableID + ": " + setVal.variableReference.text);
        setVal.Set(VelveZo.Core.GameInstancing.GameInstance.current.variables);
    }

    /// <summary>
    /// Implementation of NightDraftEndpoint node
    /// </summary>
    protected virtual void TriggerEndpoint(NightDraftEndpoint endpoint)
    {
        Debug.Log("Exiting with endpoint: " + endpoint.name);
        // End receives the endpoint node itself.
        End(endpoint);
    }

    /// <summary>
    /// Implementation of NightDraftStageDirection node
    /// </summary>
    protected virtual void ExecuteStageDirection(NightDraftStageDirection dir)
    {
        // Stage directions are only logged; nothing on screen changes.
        Debug.Log("  Action:  (" + dir.stageDirection + ")");
    }

    /// <summary>
    /// Implementation of NightDraftWait node
    /// </summary>
    protected virtual void Wait(NightDraftWait wait)
    {
        RunCoroutine(AsyncHelper.StartCoroutine(WaitSeconds(wait.waitTime), "game"));
    }

    private IEnumerator WaitSeconds(float time)
    {
        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// Implementation of NightDraftChoice node
    /// </summary>
    protected virtual void InitiateChoice(NightDraftChoice choice)
    {
        latestScript = draft.name;
        latestNightDraftChoice = choice.id;
        // The -1 marks the choice as pending until ExecuteChoice stores the picked id.
        latestNightDraftChoiceOptionSelected = -1;
        RalraniaGameInstance.current.ShowMainCharacter();
        RunCoroutine(AsyncHelper.StartCoroutine(ExecuteChoice(choice), "game"));
    }

    private IEnumerator ExecuteChoice(NightDraftChoice choice)
    {
        DialogueChoiceInstance choiceInstance = RalraniaGameInstance.current.InitiateChoice(
            choice.GenerateChoice());
        List<NightDraftChoiceOption> options = choice.choices;

        // Polls once per frame until the choice instance reports a selection.
        while (!choiceInstance.wasSelected)
        {
            yield return null;
        }

        // The selected index is a position in choice.choices; what gets logged and recorded is
        // that option's id, e.g. index 1 holding an option with id 7 records 7.
        var selectedOptionID =
                options[choiceInstance.selectedIndex].id;
                
        // Logging is skipped when there is no GameManager.main, but the choice is still recorded.
        if (GameManager.main != null) {
            var gameController = (RalraniaGameController)GameManager.main.gameController;
            gameController.appEventLogger.LogEvent(
                "dialogue_chosen",
                new Dictionary<string, object>
                {
                    {"script", draft.name},
                    {"choice_id", choice.id},
                    {"choice_description", choice.description},
                    {"selected_option", selectedOptionID},
                    {"selected_text", options[choiceInstance.selectedIndex].choiceTextID}
                }
            );
        }

        latestNightDraftChoiceOptionSelected = selectedOptionID;
        RalraniaGameInstance.current.RecordChoice(
            draft.name,
            choice.id,
            selectedOptionID);

        // Pushing the picked option's children makes the script continue down that branch.
        PushChildrenOf(options[choiceInstance.selectedIndex]);
    }
}
