/*
 * Stages speaking characters for dialogue: a line from a known character puts that character's
 * bust into a left or right pose slot and shows the text in the bubble slot on the same side.
 * Lines from unknown characters fall back to the base shot's per-character bubble groups. PlayLine
 * calls AdvanceCharacter only when the speaker changes; AdvanceCharacter clears the outgoing side,
 * may flip the framing, and calls SetCharacter, which fetches or instantiates a cached bust and
 * preps the slot. The framing and the last placed character ID are static, so they carry across
 * every instance of this shot.
 */
using UnityEngine;
using System.Collections.Generic;
using VelveZo;
using VelveZo.Utility;
using VelveZo.Characters;
using UnityEngine.UI;

public class RalraniaCharacterShot : RalraniaShot {
    public enum ShotFraming{
        Left, Right
    }
    public enum ShotDistance{
        CloseUp, Medium, Long
    }

    /// <summary>
    /// Shared by all instances, so the side chosen in one shot carries into the next;
    /// AdvanceCharacter toggles it between Left (0) and Right (1).
    /// </summary>
    private static ShotFraming _currentFraming = ShotFraming.Left;

    [SerializeField]
    private Image backgroundImage = null;
    [SerializeField]
    private RalraniaSpeechBubbleSlot leftBubbleSlot = null;
    [SerializeField]
    private RalraniaSpeechBubbleSlot rightBubbleSlot = null;
    [SerializeField]
    private RalraniaCharacterPoseSlot leftCloseUp = null;
    [SerializeField]
    private RalraniaCharacterPoseSlot leftMedium = null;
    [SerializeField]
    private RalraniaCharacterPoseSlot leftMediumForeground = null;
    [SerializeField]
    private RalraniaCharacterPoseSlot leftLong = null;
    [SerializeField]
    private RalraniaCharacterPoseSlot rightCloseUp = null;
    [SerializeField]
    private RalraniaCharacterPoseSlot rightMedium = null;
    [SerializeField]
    private RalraniaCharacterPoseSlot rightMediumForeground = null;
    [SerializeField]
    private RalraniaCharacterPoseSlot rightLong = null;

    [SerializeField]
    private GameObject fogObject = null;

    /// <summary>
    /// Slot holding the current speaker's bust; it is null when no bust was found, and then the
    /// talking flag and the animation calls do nothing.
    /// </summary>
    private RalraniaCharacterPoseSlot _currentCharacterSlot = null;
    /// <summary>
    /// ID placed by this instance; ClearCharacter resets it, so after any clear the next PlayLine
    /// treats every speaker as new and advances.
    /// </summary>
    private string _currentCharacterID = string.Empty;
	/// <summary>
	/// Static copy of the last placed ID, which AdvanceCharacter compares against to decide whether
	/// to switch sides.
	/// </summary>
	private static string _currentShotCharacterID_Static = string.Empty;
	private string _previousShotCharacterID = string.Empty;
    private ShotDistance _currentDistance = ShotDistance.Medium;

    /// <summary>
    /// The setter replaces the whole list reference rather than copying entries into it.
    /// </summary>
    private List<BustOverride> _costumeOverrides = new List<BustOverride>();
    public List<BustOverride> costumeOverrides{
        get{
            return _costumeOverrides;
        }
        set{
            _costumeOverrides = value;
        }
    }

    /// <summary>
    /// Reads and writes the active state of the fog object directly, so fogObject has to be
    /// assigned.
    /// </summary>
    public bool isFogEnabled{
        get{
            return fogObject.activeSelf;
        }
        set{
            fogObject.SetActive(value);
        }
    }

    /// <summary>
    /// Instantiated busts keyed by character ID, three underscores and costume ID; a stored null
    /// records a lookup that found no bust.
    /// </summary>
    private Dictionary<string, Animator> _characterBusts = new Dictionary<string, Animator>();

    public override void PlayLine(DialogueLine line, System.Action onComplete){
		
		// Captured before the bubble changes, so it can be hidden once a different bubble takes
		// over.
		RalraniaSpeechBubble previousBubble = _currentBubble;
        if (line == null){
            Debug.LogError("PLAYLINE WAS PASSED A NULL LINE");
            onComplete();
            return;
        }
        var charEntry = CharacterDatabase.main.GetEntry(line.character);
        if (charEntry != null){
            if (_currentCharacterID != line.character){
                AdvanceCharacter(line.character, _currentDistance);
            }
            // The bubble side follows the framing that AdvanceCharacter has just chosen, so the
            // speaker and the bubble stay on the same side.
            if (_currentFraming == ShotFraming.Left){
                _currentBubble = leftBubbleSlot.Set();
            } else{
                _currentBubble = rightBubbleSlot.Set();
            }
			if (previousBubble != _currentBubble && previousBubble != null){
				previousBubble.Hide();
			}
            var charCharEntry = CharacterDatabase.main.GetEntry(line.character);
            if (charCharEntry.showName)
            {
                _currentBubble.nameTextObject.text = charCharEntry.name;
            }
            else
            {
                _currentBubble.nameTextObject.text = string.Empty;
            }
            // Talking is set true right after the text starts and reset in this callback when the
            // text finishes, so the bust animates only while text is being shown.
            _currentBubble.ShowText(line.text, () =>
            {
                _currentBubble.WaitForInput(onComplete);
                if (_currentCharacterSlot != null && _currentCharacterSlot.current != null && _currentCharacterSlot.current.GetComponent<Animator>() != null){
                    _currentCharacterSlot.current.GetComponent<Animator>().SetBool("talking", false);
                }
            });
            if (_currentCharacterSlot != null && _currentCharacterSlot.current != null && _currentCharacterSlot.current.GetComponent<Animator>() != null){
                _currentCharacterSlot.current.GetComponent<Animator>().SetBool("talking", true);
            }
        } else{
			// For characters not in the database, this shot's bubble is hidden and the base
			// class's per-character bubble groups are used instead.
			if (previousBubble != null){
				previousBubble.Hide();
			}
            Debug.LogWarning("No character  " + line.character);
			base.PlayLine(line, onComplete);
        }
    }

    public void OnDisable(){
        Clear();
    }

    /// <summary>
    /// Only the medium and foreground slots are cleared, and close-up and long slots keep their
    /// content; ClearCharacter also empties _currentCharacterID.
    /// </summary>
    public override void Clear(){
        base.Clear();
        ClearCharacter(ShotFraming.Right, ShotDistance.Medium);
        ClearCharacter(ShotFraming.Left, ShotDistance.Medium);
        ClearForegroundCharacter(ShotFraming.Right);
        ClearForegroundCharacter(ShotFraming.Left);
    }

    /// <summary>
    /// Picks the left side when the right medium slot is occupied, and the right side otherwise.
    /// </summary>
    public void SetForegroundCharacter(string charID){
        if (rightMedium.isOccupied){
            SetForegroundCharacter(charID, ShotFraming.Left);	
		}else{
            SetForegroundCharacter(charID, ShotFraming.Right);	
		}
    }

	public void SetLastCharacterToTalk(string charID){
		_previousShotCharacterID = charID;
	}
	
    public void SetForegroundCharacter(string charID, ShotFraming framing){
		return;
    }

    /// <summary>
    /// Also forgets the character recorded by SetLastCharacterToTalk.
    /// </summary>
    public void ClearForegroundCharacter(ShotFraming framing){
        GetForegroundSlot(framing).Clear();
		_previousShotCharacterID = string.Empty;
    }

    public void SetBackground(Sprite sprite){
        backgroundImage.sprite = sprite;
    }

    private RalraniaCharacterPoseSlot GetForegroundSlot(ShotFraming framing){
        if (framing == ShotFraming.Left){
            return leftMediumForeground;
        } else{
            return rightMediumForeground;
        }
    }

    /// <summary>
    /// Maps a side and a distance to one of the six serialized slots; it returns null only for an
    /// enum value outside those defined.
    /// </summary>
    private RalraniaCharacterPoseSlot GetSlot(ShotFraming framing, ShotDistance distance){
        RalraniaCharacterPoseSlot slot = null;
        if (framing == ShotFraming.Left){
            switch (distance){
                case ShotDistance.CloseUp:
                    slot = leftCloseUp;
                    break;
                case ShotDistance.Medium:
                    slot = leftMedium;
                    break;
                case ShotDistance.Long:
                    slot = leftLong;
                    break;
            }
        } else{
            switch (distance){
                case ShotDistance.CloseUp:
                    slot = rightCloseUp;
                    break;
                case ShotDistance.Medium:
                    slot = rightMedium;
                    break;
                case ShotDistance.Long:
                    slot = rightLong;
                    break;
            }
        }
        return slot;
    }

    public void ClearCharacter(ShotFraming framing, ShotDistance distance){
        RalraniaCharacterPoseSlot slot = GetSlot(framing, distance);
        _currentCharacterID = string.Empty;
        slot.Clear();
    }

    public void AdvanceCharacter(string charID, ShotDistance distance){
        ClearForegroundCharacter(ShotFraming.Left);
        ClearForegroundCharacter(ShotFraming.Right);
		
		if (!string.IsNullOrEmpty(_previousShotCharacterID)){
			if (_previousShotCharacterID != charID){
				SetForegroundCharacter(_currentCharacterID);
 		    }
			_previousShotCharacterID = string.Empty;
		}else if (!string.IsNullOrEmpty(_currentCharacterID)){
			SetForegroundCharacter(_currentCharacterID);
		}
        // The slot cleared is on the framing still in effect, which is the outgoing speaker's
        // side. Example: framing Left, last placed "A", new speaker "B": the left slot at this
        // distance is cleared, the framing becomes Right, and B is set on the right.
        ClearCharacter(_currentFraming, distance);
        if (_currentShotCharacterID_Static != charID){
            _currentFraming = (ShotFraming)(((int)_currentFraming + 1) % 2);
        }
        SetCharacter(charID, _currentFraming, distance);
    }

    /// <summary>
    /// Pre-instantiates a bust inactive under the same key SetCharacter uses, so a later
    /// SetCharacter with that costume reuses it. An existing key is left as it is, even one holding
    /// null; when the character or bust is missing, nothing is cached and an error is logged.
    /// </summary>
    public void LoadCharacter(string charID, string costumeID = ""){
        if (!_characterBusts.ContainsKey(charID + "___" + costumeID)){
            var character = CharacterDatabase.main.GetCharacter<RalraniaCharacter>(charID);
            if (character != null) {
                // A missing bust source is not instantiated, so it reaches the check below.
                var source = character.GetBust(costumeID);
                var bust = source != null ? Instantiate(source) : null;
                if (bust != null)
                {
                    bust.gameObject.SetActive(false);
                    _characterBusts.Add(charID + "___" + costumeID, bust);
                    return;
                }
            }
            Debug.LogError("Could not find bust '" + charID + "' with costume ID '" + costumeID);
        }
    }

    private void SetCharacter(string charID, ShotFraming framing, ShotDistance distance){
        // Sets the global shader value to 1 for left framing and 0 for right, before the bust is
        // shown.
        Shader.SetGlobalInt("_RalraniaBustFlip", framing == ShotFraming.Left ? 1 : 0);

        _currentCharacterSlot = GetSlot(framing, distance);
        var costumeID = GetCostumeIDForCharacter(charID);
        // Unlike LoadCharacter, a failed lookup here is stored as null, so later calls for the
        // same key log the warning again without querying the database.
        if (!_characterBusts.ContainsKey(charID + "___" + costumeID)){
            var character = CharacterDatabase.main.GetCharacter<RalraniaCharacter>(charID);
            var source = character != null ? character.GetBust(costumeID) : null;
            var bust = source != null ? Instantiate(source) : null;
            _characterBusts.Add(charID + "___" + costumeID, bust);
        }
        var prefab = _characterBusts[charID + "___" + costumeID];
        if (prefab != null){
            _currentCharacterSlot.Prep(prefab.gameObject);
        } else{
            _currentCharacterSlot = null;
			Debug.LogWarning("No RalraniaCharacter found for "+charID);
        }
		// Both IDs are set even when no bust was found.
		_currentShotCharacterID_Static = _currentCharacterID = charID;
    }

    /// <summary>
    /// The first override whose characterID matches supplies the costume; with no match the bust
    /// key and lookup use an empty costume ID.
    /// </summary>
    public string GetCostumeIDForCharacter(string characterID){
        var tempOverride = _costumeOverrides.Find((b) =>{
            return b.characterID == characterID;
        });
        if (tempOverride != null){
            return tempOverride.costumeID;
        }
        return string.Empty;
    }
	
	/// <summary>
	/// These forward to the current slot and do nothing when the last SetCharacter found no bust.
	/// </summary>
	public void PlayCharacterAnimation(string anim){
		if (_currentCharacterSlot != null){
			_currentCharacterSlot.PlayAnimationOnCharacter(anim);
		}
	}
	public void PlayCharacterAnimation(int layer, string anim){
		if (_currentCharacterSlot != null){
			_currentCharacterSlot.PlayAnimationOnCharacter(layer, anim);
		}
	}
	
	public void TriggerCharacterAnimation(string trigger){
		if (_currentCharacterSlot != null){
			_currentCharacterSlot.TriggerAnimation(trigger);
		}
	}
}
