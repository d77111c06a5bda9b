/*
 * Shows a dialogue choice using a fixed pool of option bubbles, which are hidden at Awake, and
 * reports the picked index back to the choice instance. When a bubble calls back, the chosen
 * bubble plays its selected animation, the others play their not-selected animation, and a sound
 * plays. Select is called and every bubble is hidden only after the selected animation ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RalraniaChoiceBubbles : MonoBehaviour {
	public RalraniaTextReplacements SearchAndReplace;

    private DialogueChoiceInstance _currentChoiceInstance = null;
    public List<RalraniaOptionBubble> options = new List<RalraniaOptionBubble>();

	void Awake(){
		for (int i = 0; i < options.Count; i++){
				options[i].gameObject.SetActive(false);
		}
	}

    public void InitiateChoice(DialogueChoiceInstance choiceInstance){
        _currentChoiceInstance = choiceInstance;
        for (int i = 0; i < _currentChoiceInstance.choice.options.Count; i++){
            // Options beyond the number of bubbles are not shown.
            if (options.Count <= i){
                Debug.LogError("Not enough choice bubbles for this choice!");
                break;
            }
			
			// A per-iteration copy, so each callback selects its own index rather than the loop's
			// final value.
			int indexToChoose= i;
			string text = choiceInstance.choice.options[i].text;
			if (SearchAndReplace != null){
				text = SearchAndReplace.ProcessString(text);
			}
			options[i].EnableWithText(text, () =>{
			            ChooseOption(indexToChoose);
			});
        }
    }

    public void ChooseOption(int index){
        options[index].PlaySelectedSequence(()=>{
            _currentChoiceInstance.Select(index);

            for (int i = 0; i < options.Count; i++){
                options[i].Hide();
            }
        });
        for (int i = 0; i < options.Count; i++){
            if (i != index){
                options[i].PlayNotSelectedSequence();
            }
        }
        RalraniaGameInstance.current.PlaySFX(RalraniaCommonAudio.Instance.ChoiceMade, 0.08f);
    }
}
