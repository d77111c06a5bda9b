/*
 * Base dialogue shot: it plays each line in a bubble slot chosen from per-character groups, and
 * shows choices through a choice-bubble object it may create on demand. It also keeps a static
 * count of enabled shots that controls global tap input. Subclasses override PlayLine, Clear,
 * OnSwitchedTo and InitiateChoice, and some fall back to these versions. A line completes after
 * the bubble's text finishes and WaitForInput calls back, or at once when no bubble is found.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using VelveZo;
using VelveZo.Core;
using VelveZo.Characters;

public class RalraniaShot : MonoBehaviour {
	public float deleteDelay		=0;
    [Serializable]
    public class CharacterBubbleGroup{
        [CharacterReference]
        public string characterID = string.Empty;
        public List<RalraniaSpeechBubbleSlot> bubbleSlots = new List<RalraniaSpeechBubbleSlot>();
    }
    public List<CharacterBubbleGroup> characterBubbleGroups;
	
    [Comment("Leave this blank to automatically use the DefaultChoicePrefab")]
    public RalraniaChoiceBubbles choiceBubbles;
    [Comment("Where bubbles will be parented if instantiated")]
    public RectTransform choiceParent;

    protected RalraniaSpeechBubble _currentBubble;

    public bool hasCurrentBubble{
        get{
            return _currentBubble != null;
        }
    }
    public bool AutoFindPanelCamera = true;

    /// <summary>
    /// Attaches the first child canvas to the camera on the object tagged PanelCamera and activates
    /// that camera.
    /// </summary>
    private void Start()
    {
        if (!AutoFindPanelCamera)
            return;
        var panelCamObj = GameObject.FindGameObjectWithTag("PanelCamera");
        if (panelCamObj)
        {
            var cam = panelCamObj.GetComponent<Camera>();
            var canvas = this.gameObject.GetComponentInChildren<Canvas>();
            if (canvas)
            {
                canvas.worldCamera = cam;
                cam.gameObject.SetActive(true);
            }
        }
    }

    private static int _enabledShots = 0;

    /// <summary>
    /// Global tap input stays disabled while any shot is enabled; disabling the last enabled shot
    /// turns it back on.
    /// </summary>
    void OnEnable()
    {
        _enabledShots++;
        Tapable.globalDisable = true;
    }
    void OnDisable()
    {
        // Example: with two shots enabled the count is 2; disabling one leaves 1, so taps stay
        // disabled until the second shot is also disabled.
        Tapable.globalDisable = --_enabledShots > 0;
    }

    public virtual void OnSwitchedTo(){

	}

	public virtual void Clear(){
		
	}

	public virtual void OnSwitchedFrom(){
		
	}

    public virtual void HideCurrentBubble(){
        if (_currentBubble != null){
            _currentBubble.Hide();
            _currentBubble = null;
        }
    }

    /// <summary>
    /// Hides the previous bubble and the choice area first, so a new line never shares the screen
    /// with either.
    /// </summary>
    public virtual void PlayLine(DialogueLine line, Action onComplete){
        if (_currentBubble != null){
            _currentBubble.Hide();
            _currentBubble = null;
        }
        if (choiceParent != null){
            choiceParent.gameObject.SetActive(false);
        }
        // Uses the first group for the speaker whose first slot yields a bubble; if Set returns
        // null, the search goes on to later groups.
        for (int i = 0; i < characterBubbleGroups.Count; i++){
            if (characterBubbleGroups[i].characterID == line.character){
                if ( characterBubbleGroups[i].bubbleSlots.Count > 0){
                    _currentBubble = characterBubbleGroups[i].bubbleSlots[0].Set();
                }
                if (_currentBubble != null){
                    var charEntry = CharacterDatabase.main.GetEntry(line.character);
                    if (charEntry.showName)
                    {
                        _currentBubble.nameTextObject.text = charEntry.name;
                    }
                    else
                    {
                        _currentBubble.nameTextObject.text = string.Empty;
                    }
                    _currentBubble.ShowText(line.text, ()=>{
                        _currentBubble.WaitForInput(onComplete);
                    });
                    break;
                }
            }
        }

        // With no bubble the line completes at once, so the dialogue does not stall.
        if (_currentBubble == null){
            Debug.LogWarning("No available dialogue bubble: " + name + " : " + CharacterDatabase.main.GetEntry(line.character).name + " : " + line.text);
            onComplete();
        }
    }
	
	protected IEnumerator WaitForTap(Action onComplete){
		// wait one frame in case button was down when enabled
		yield return null;
		yield return null;
		// Polls Space or the left mouse button each frame; one more frame passes after the press
		// before onComplete runs.
		while (!Input.GetKeyDown(KeyCode.Space) && !Input.GetMouseButtonDown(0)){
			yield return null;
		}
		yield return null;
		onComplete();
	}

    public virtual void InitiateChoice(DialogueChoiceInstance choice){
        if (choiceBubbles != null){
            // A prefab reference is replaced by an instance parented under choiceParent, or under
            // the shot itself, so later choices reuse that instance.
            if (GameObjectHelper.IsPrefab(choiceBubbles.gameObject)){
                Debug.Log("Instantiating choice bubbles");
                RalraniaChoiceBubbles instantiated = Instantiate(choiceBubbles);
                Transform parent = transform;
                if (choiceParent != null){
                    parent = choiceParent;
                }
                instantiated.transform.SetParent(parent, false);
                choiceBubbles = instantiated;
            }
        } else{
            // Without an assigned choiceBubbles, DefaultChoicePrefab is loaded from Resources and
            // kept in the field.
            var choiceObject = Instantiate(Resources.Load("DefaultChoicePrefab") as GameObject);
            var choiceInstance = choiceObject.GetComponent<RalraniaChoiceBubbles>();
            Transform parent = transform;
            if (choiceParent != null){
                parent = choiceParent;
            }
            choiceInstance.transform.SetParent(parent, false);
            choiceBubbles = choiceInstance;
        }
        choiceBubbles.InitiateChoice(choice);
    }
}
