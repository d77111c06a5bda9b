/*
 * Each frame, turns the first touch or the left mouse button into began, canceled and ended
 * messages for the Tapable under the pointer, and tracks one selected Tapable at a time. Touch
 * handling runs before mouse handling. The usingTouch flag records which input was used last, so a
 * mouse release is ignored while touch is in use. A selection is canceled when the camera drags or
 * when the pointer moves onto empty space.
 */
using UnityEngine;

public class TapController : MonoBehaviour {
	private Tapable selected;
	private bool usingTouch;

	public CameraPanning cameraInput;

	// Update is called once per frame
	void Update () {
		TapSelect();
		MouseSelect();
	}

	private void TapSelect(){
		if(Input.touches.Length > 0){
			usingTouch = true;
			Touch touch = Input.touches[0];
					
			Vector3 tapWorldCoord = Camera.main.ScreenToWorldPoint(touch.position);
			Collider2D coll = Physics2D.OverlapPoint (tapWorldCoord.xy());

			if (coll != null) {
				Tapable tapable = coll.transform.GetComponent<Tapable>();			
				
				if (tapable != null) {				
					if (touch.phase == TouchPhase.Began) {						
						coll.transform.SendMessage ("began");
						selected = tapable;
					} else if(touch.phase == TouchPhase.Moved){						
						// Camera panning during a touch cancels the Tapable under the finger, so a
						// pan is not read as a tap.
						if(cameraInput.IsDragging){
							coll.transform.SendMessage ("canceled");
							selected = null;
						}
					} else if(touch.phase == TouchPhase.Ended){								
						// Ended fires only when the finger lifts on the same Tapable that received
						// began.
						if(tapable == selected){
							coll.transform.SendMessage ("ended");
							selected = null;
						}
					}
				}
			} else {
				if(selected != null){
					selected.SendMessage("canceled");
					selected = null;
				}
			}

			// A release anywhere but on the selected Tapable cancels it.
			if(touch.phase == TouchPhase.Ended && selected != null){
				selected.SendMessage("canceled");
				selected = null;
			}

		} else if (usingTouch) {
			// Once every finger has lifted after touch input, camera panning is enabled again.
			cameraInput.enabled = true;
		}
	}

	private void MouseSelect(){
		if (Input.GetMouseButton(0)) {
			usingTouch = false;
			Vector3 tapWorldCoord = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			Collider2D coll = Physics2D.OverlapPoint (tapWorldCoord.xy());
			if (coll != null) {
				Tapable tapable = coll.transform.GetComponent<Tapable>();			
				if (tapable != null) {				
					// A new press selects only when nothing is selected, so a second Tapable under
					// a held button is ignored.
					if (Input.GetMouseButtonDown (0) && selected == null) {												
						coll.transform.SendMessage ("began");						
						selected = coll.transform.GetComponent<Tapable>();
					} else if(tapable == selected){						
						if(cameraInput.IsDragging){
							coll.transform.SendMessage ("canceled");
							selected = null;
						}
					} else {
						//Multiple stacked tapables
					}			
				}
			} else if(selected != null && selected.GetComponent<Tapable>() != null){			
				selected.SendMessage ("canceled");
				selected = null;
			}
		}

		// The release is checked again here because the button is no longer held, so the block
		// above does not run on the frame it is let go.
		if(Input.GetMouseButtonUp(0) && !usingTouch){
			Vector3 tapWorldCoord = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			Collider2D coll = Physics2D.OverlapPoint (tapWorldCoord.xy());

			if(coll != null){
				Tapable tapable = coll.transform.GetComponent<Tapable>();
				if(tapable != null && selected == tapable){				
					coll.transform.SendMessage ("ended");
					selected = null;
				}
			}

			// A release anywhere else cancels it, so the next press can select again.
			if(selected != null){
				selected.SendMessage ("canceled");
				selected = null;
			}
		}
	}
}
