/*
 * A choice bubble that fills up while it is pressed. A pointer press starts the fill; Update
 * raises it by 20 per second of frame time until it reaches 1, then calls the selection callback.
 * PlaySelectedSequence and PlayNotSelectedSequence both set _isComplete, which stops Update.
 * EnableWithText resets the fill, scale and state so the bubble can be reused for the next choice.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class RalraniaOptionBubble : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{
    public Text textObject;
    public RectTransform fillObject;
    private Action _onSelected;
	private float _fillAmount = 0;
    private bool _runFill;
    private bool _isComplete;

    public float SelectedAnimationAmount = 10;
	
	void Update(){
		if (_isComplete){
			return;
		}
		if (_runFill){
            // At 20 per second the fill goes from 0 to 1 in about 0.05 seconds. The callback fires
            // on each frame at full fill until _isComplete is set, which ChooseOption does through
            // PlaySelectedSequence.
            if (_fillAmount >= 1) { 
				fillObject.GetComponent<WriteSpriteController>().SetProgress(1);
				_onSelected();
                
            }
            else{
                _fillAmount += Time.deltaTime * 20f;
				fillObject.GetComponent<WriteSpriteController>().SetProgress(_fillAmount);
			}
		}else if(_fillAmount > 0){
			_fillAmount -= Time.deltaTime * 20f;
			fillObject.GetComponent<WriteSpriteController>().SetProgress(_fillAmount);
		}
	}

    public void EnableWithText(string text, Action callback){
		_fillAmount = 0;
        // The text is trimmed before display; the scale reset undoes the 0.9 shrink from
        // PlayNotSelectedSequence.
        textObject.text = text.Trim();
		gameObject.SetActive(true);
		transform.localScale = Vector3.one;
        _onSelected = callback;
        _runFill = false;
        _isComplete = false;
        if (fillObject.GetComponent<WriteSpriteController>() != null){
			fillObject.GetComponent<WriteSpriteController>().SetProgress(0);
			GetComponent<WriteSpriteController>().RunFadeInAnimation();
		}
    }

    /// <summary>
    /// Bypasses the fill and selects immediately.
    /// </summary>
    public void OnPressed(){
        _onSelected();
    }

    public void Hide(){
        gameObject.SetActive(false);
    }

    public void PlaySelectedSequence(Action onCompleted){
        _isComplete = true;

        var sequence = DOTween.Sequence();
        sequence.OnComplete(() =>{
            onCompleted();
        });

        // A vertical punch of SelectedAnimationAmount over one second; onCompleted runs when it
        // ends.
        sequence.Append(
            transform.DOPunchPosition(Vector3.up * SelectedAnimationAmount, 1, 10, 1.00f, false)
        );
    }

    public void PlayNotSelectedSequence(){
        _isComplete = true;
        transform.DOScale(Vector3.one * 0.9f, 0.2f).SetEase(Ease.InOutQuad);
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        _runFill = true;
    }


    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
