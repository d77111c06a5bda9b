/*
 * Drives a float shader property, _Progress, on whichever SpriteRenderer, UI Text and UI Image sit
 * on this object to reveal or fade the graphic. Awake gives each found component its own material,
 * either a copy of a Resources material or a copy of its current one, and records which components
 * exist. SetProgress and RunFadeInAnimation then act only on those. The static HangmanFill
 * coroutines wait, then lerp _Progress from 0 to 1 over the given time, or from its current value
 * down to 0 when fading out, and finish on the exact end value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WriteSpriteController : MonoBehaviour {
	public bool exitFade = false;
	bool hasSprite;
	bool hasText;
	bool hasImage;
	public float animTime = 3.0f;
	public float waitTime = 0.5f;

	public bool setMaterials = true;

	void Awake(){
		if(GetComponent<SpriteRenderer>() != null){
			if(setMaterials){
				// Copying the loaded material means changing _Progress here leaves the shared
				// asset and other objects that use it untouched.
				var mat = new Material(Resources.Load<Material>("WriteEffects/InkSplaterDraw"));
				var sprite = GetComponent<SpriteRenderer>();
				sprite.material = mat;
			} else {
				var sprite = GetComponent<SpriteRenderer>();
				// Copying the current material keeps its look but unshares it, so this object's
				// _Progress changes stay local.
				var mat = new Material(sprite.material);
				sprite.material = mat;
			}
			hasSprite = true;
		}

		if(GetComponent<UnityEngine.UI.Text>() != null) {
			if(setMaterials){
				// Text loads a material named after this GameObject under WriteEffects, so
				// renaming the object changes which material is used.
				var mat = new Material(Resources.Load<Material>("WriteEffects/" + gameObject.name));
				var txt = GetComponent<UnityEngine.UI.Text>();
				txt.material = mat;
			} else {
				var txt = GetComponent<UnityEngine.UI.Text>();
				var mat = new Material(txt.material);
				txt.material = mat;
			}
			hasText = true;
		}

		if(GetComponent<UnityEngine.UI.Image>() != null) {
			if(setMaterials){
				var mat = new Material(Resources.Load<Material>("WriteEffects/InkSplaterDraw"));
				var img = GetComponent<UnityEngine.UI.Image>();
				img.material = mat;
			} else {
				var img = GetComponent<UnityEngine.UI.Image>();
				var mat = new Material(img.material);
				img.material = mat;
			}
			hasImage = true;
		}
	}

	public void SetProgress(float t){
		if(hasSprite){
			var sprite = GetComponent<Renderer>();
			sprite.material.SetFloat("_Progress", t);
		}

		if(hasText){
			var textMaterial = GetComponent<UnityEngine.UI.Text>().material;
			textMaterial.SetFloat("_Progress", t);
		}

		if(hasImage){
			var imageMaterial = GetComponent<UnityEngine.UI.Image>().material;
			imageMaterial.SetFloat("_Progress", t);
		}
	}

	public void RunFadeInAnimation(){
		if(hasSprite){
			var sprite = GetComponent<Renderer>();
			// Each component gets its own coroutine, so when several are present they animate in
			// parallel with the same timings.
			StartCoroutine(HangmanFill(sprite, animTime, waitTime, exitFade));
		}

		if(hasText){
			var textMaterial = GetComponent<UnityEngine.UI.Text>().material;
			StartCoroutine(HangmanFill(textMaterial, animTime, waitTime, exitFade));
		}

		if(hasImage){
			var imageMaterial = GetComponent<UnityEngine.UI.Image>().material;
			StartCoroutine(HangmanFill(imageMaterial, animTime, waitTime, exitFade));
		}		
	}

	public static IEnumerator HangmanFill(Renderer sprite, float timeToFill, float waitTime, bool fadeOut)
    {
        // When fading in, _Progress is reset to 0 before the wait so the graphic stays hidden
        // during it; a fade-out keeps its current value until the wait ends.
        if(!fadeOut){
        	sprite.material.SetFloat("_Progress", 0);
        }

        yield return new WaitForSeconds(waitTime);

        float startT = Time.time;
        float currentT = 0;

        if(!fadeOut){
	        while (currentT < timeToFill)
	        {
	            currentT = Time.time - startT;
	            // With timeToFill 3, a frame 1.5 s after the wait sets 0.5. The last frame can
	            // pass 3 s, but Mathf.Lerp clamps t, so the value stops at 1. A timeToFill of 0
	            // skips the loop entirely.
	            sprite.material.SetFloat("_Progress", Mathf.Lerp(0, 1, currentT / timeToFill));
	            yield return null;
	        }
    	} else {

			// The fade-out starts from whatever value _Progress holds. For example, 0.6 after an
			// interrupted fill falls from 0.6 to 0 over the full time.
			float startValue = sprite.material.GetFloat("_Progress");

			while (currentT < timeToFill)
	        {
	            currentT = Time.time - startT;
	            sprite.material.SetFloat("_Progress", Mathf.Lerp(startValue, 0, currentT / timeToFill));
	            yield return null;
	        }
	    }

        // The final write lands exactly on 0 or 1 whatever the last frame's fraction was.
        sprite.material.SetFloat("_Progress", fadeOut ? 0 : 1);
    }

    /// <summary>
    /// Material overload with the same steps, used for UI Text and Image, whose material is passed
    /// in directly.
    /// </summary>
    public static IEnumerator HangmanFill(Material mat, float timeToFill, float waitTime, bool fadeOut)
    {
        if(!fadeOut){
        	mat.SetFloat("_Progress", 0);
        }

        yield return new WaitForSeconds(waitTime);

        float startT = Time.time;
        float currentT = 0;

        if(!fadeOut){
	        while (currentT < timeToFill)
	        {
	            currentT = Time.time - startT;
	            mat.SetFloat("_Progress", Mathf.Lerp(0, 1, currentT / timeToFill));
	            yield return null;
	        }
    	} else {

			float startValue = mat.GetFloat("_Progress");

			while (currentT < timeToFill)
	        {
	            currentT = Time.time - startT;
	            mat.SetFloat("_Progress", Mathf.Lerp(startValue, 0, currentT / timeToFill));
	            yield return null;
	        }
	    }

        mat.SetFloat("_Progress", fadeOut ? 0 : 1);
    }

}
