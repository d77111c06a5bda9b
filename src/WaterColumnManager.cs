/*
 * Checks the answer for one water column. The ToggleGroup's child toggles are the choices, and
 * when the active one matches the correct index, the toggles are locked. After a short pause, the
 * draft player runs, the animator starts, the choices are hidden and the water object appears. The
 * player, animator, water object and parentOBJ must all be set before a correct answer is chosen,
 * because CompletedPuzzle uses each of them.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

public class WaterColumnManager : MonoBehaviour {

	public GameObject parentOBJ;	//our parent object -deprecated use
	public int correctAnswer;		//correct answer
	public RalraniaNightDraftPlayerBehaviour draftPlayer;	//player
	public GameObject waterObject;	//water object to be activated
	public Animator anim;			//deprecated use
	public string columnType = string.Empty;	//ignore
	private Toggle[] allToggles;	//all toggles that this object contains
	private ToggleGroup tg;		//our object's toggle group

	void Start () {
		tg = GetComponent<ToggleGroup>();     //cache toggle group
	}
	
	//fires when togglegroup has changed the activetoggle
	public void ToggleCheck()
	{
		Toggle toggle = tg.ActiveToggles().FirstOrDefault();		//cache active toggle
		// Toggles are re-collected on each check, and this is what fills allToggles for
		// SetAllToggles. correctAnswer indexes them in hierarchy order.
		allToggles = gameObject.GetComponentsInChildren<Toggle>();	//cache all toggles we can use
		if(toggle == allToggles[correctAnswer])		//check which toggle is active
		{
			StartCoroutine(CompletedPuzzle());		//puzzle completed
		}
	}

	public void SetCorrectAnswer(int i)		//sets correct answer from the correct water column
	{
		// Converts a 1-based column answer to a 0-based toggle index, e.g. 3 selects
		// allToggles[2].
		correctAnswer = (i-1);
	}

	public void SetColumnDraftPlayer(RalraniaNightDraftPlayerBehaviour player)	//sets our water column player
	{
		draftPlayer = player;
	}

	public void SetAnimController(Animator a)				//sets our animator
	{
		anim = a;
	}

	public void SetWaterObject(GameObject o)		//sets the water object
	{
		waterObject = o;
	}

	private IEnumerator CompletedPuzzle()		//puzzle completed
	{
		SetAllToggles(false);		//turn interactablity off

		yield return new WaitForSeconds(1.5f);		//wait for confirmation of answer

		draftPlayer.Run();		//starts the player
		anim.enabled = true;		//activates animations
		tg.SetAllTogglesOff();		//kills all toggles
		parentOBJ.SetActive(false);	//deactivates all toggles	
		SetAllToggles(true);		//reactivates all toggles so to not break logic if used again
		waterObject.SetActive(true);	//activates the water
	}

	void SetAllToggles(bool b)	//sets toggle interatablity
	{
		foreach (Toggle t in allToggles)	//check which toggles
		{
			t.interactable = b;			//sets interactability
		}
	}
}
