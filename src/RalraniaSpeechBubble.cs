/*
 * Displays one line of dialogue in a bubble, reveals it a few characters per frame, and waits for
 * a tap before the caller moves on. ShowText picks the main or short-text label, runs the
 * search-and-replace config, opens the bubble and starts AnimateText, which calls onComplete once
 * all text is shown; WaitForInput then waits for TappedContinue. The tail is placed once by
 * SetTailPosition and grown or collapsed every frame in Update. Update also records the last
 * paused time, which TappedContinue uses to ignore taps within 0.1 s after a pause ends.
 */
using System.Collections;
using System.Text;
using DG.Tweening;
using VelveZo.Core;
using VelveZo.Core.GameInstancing;

using UnityEngine;
using UnityEngine.UI;

public class RalraniaSpeechBubble : MonoBehaviour
{
    public Text textObject;
    public Text altTextObject;
    public Text nameTextObject;
    public RectTransform nameParentObject;

    public bool animate;
    public Animator bobbingArrow;

    public RectTransform animatedBubble;
    public RectTransform tail;
    public RectTransform safeArea;

    [Header("Replacements")]
    public RalraniaTextReplacements SearchAndReplace;

    /// <summary>
    /// Characters revealed per second; zero or below skips the animation and shows the text at
    /// once.
    /// </summary>
    public float textSpeed = 500f;
    private float _textProgress;
    private StringBuilder _stringBuilder;

    private bool _active;

    private bool isGamePaused
    {
        get { return _gameInstance != null && _gameInstance.Paused; }
    }

    private RalraniaGameInstance _gameInstance;

    public bool HideTail { get; set; }

    private float _tailScale;
    private float _tailLength;
    /// <summary>
    /// Null until SetTailPosition runs; Update leaves the tail's position and length alone while it
    /// is null.
    /// </summary>
    private Vector3? _tailPosition;

    private float _lastTimePaused;

    public void SetTailPosition(Vector3 worldBasePosition, Vector3 worldTargetPosition)
    {
        _tailPosition = worldBasePosition;
        tail.position = _tailPosition.Value;

        // Vector from the target to the tail base in the bubble's local space; its length becomes
        // the full tail height and its direction the tail's up axis.
        Vector3 delta = tail.localPosition - transform.InverseTransformPoint(worldTargetPosition);
        _tailLength = delta.magnitude;
        tail.localRotation = Quaternion.LookRotation(Vector3.forward, delta);

        // The tail starts with zero height and Update grows it toward _tailLength.
        tail.sizeDelta = new Vector2(tail.sizeDelta.x, 0f);
        _tailScale = 0f;
    }

    void Awake()
    {
        _tailPosition = null;

        if (altTextObject == null)
        {
            // assign alt text object if it's null
            // on most bubbles this shouldn't be an issue but it 
            // is useful for custom bubbles that don't require
            // secondary text
            altTextObject = textObject;
        }

        if (nameParentObject != null)
        {
            nameParentObject.localScale = Vector3.zero;
        }

        if (GameManager.main != null)
        {
            RalraniaGameController ralraniaController = GameManager.main.gameController as RalraniaGameController;
            if (ralraniaController != null)
            {
                _gameInstance = ralraniaController.mainRalraniaInstance;
            }
        }

        if (tail != null)
        {
            // The tail image starts fully transparent and only fades in when ShowText runs.
            tail.GetComponent<Image>().CrossFadeAlpha(0f, 0f, true);
        }
    }

    void Update()
    {
        if (tail != null && animatedBubble != null)
        {
            if (HideTail)
            {
                if(tail.gameObject.activeSelf) tail.gameObject.SetActive(false);
            }
            else
            {
                if (!tail.gameObject.activeSelf) tail.gameObject.SetActive(true);

                if (_tailPosition != null)
                {
                    tail.position = _tailPosition.Value;

                    Vector3 localPos = animatedBubble.transform.InverseTransformPoint(tail.position);
                    // The base point is tested against safeArea in animatedBubble's local space;
                    // outside it the tail collapses to zero height at once.
                    bool contained = safeArea.rect.Contains(localPos);

                    if (contained)
                    {
                        // Eases toward full length: at 60 fps each frame covers about a third of
                        // the remaining gap.
                        _tailScale = Mathf.Lerp(_tailScale, 1f, Time.deltaTime * 20f);
                    }
                    else
                    {
                        _tailScale = 0f;
                    }

                    tail.sizeDelta = new Vector2(tail.sizeDelta.x, _tailLength * _tailScale);
                }
            }
        }

        if (isGamePaused)
        {
            // Stamped on every paused frame, so once the game resumes it holds the time of the
            // last paused frame.
            _lastTimePaused = Time.time;
        }
    }

    /// <summary>
    /// A tap finishes the text only after minWait seconds.
    /// </summary>
    public void ShowText(string text, System.Action onComplete, float minWait = 0f)
    {
        Text t = textObject;

        if (SearchAndReplace != null)
        {
            text = SearchAndReplace.ProcessString(text);
        }

        // Text of five characters or fewer goes to altTextObject. When Awake made altTextObject
        // the same label as textObject, both branches still leave it active because the show call
        // comes second.
        if (text.Length <= 5 && altTextObject != null)
        {
            t = altTextObject;

            textObject.gameObject.SetActive(false);
            altTextObject.gameObject.SetActive(true);
        }
        else
        {
            altTextObject.gameObject.SetActive(false);
            textObject.gameObject.SetActive(true);
        }

        gameObject.SetActive(true);

        t.text = text;
        
        if (nameParentObject != null && !string.IsNullOrEmpty(nameTextObject.text))
        {
            nameParentObject.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutQuad).SetDelay(0.2f);
        }

        if (tail != null)
        {
            tail.GetComponent<Image>().CrossFadeAlpha(1f, 0.25f, false);
        }
        
        // Only a bubble opening from hidden is collapsed to zero size and faded in; consecutive
        // lines keep the open bubble as it is.
        if (!_active)
        {
            if (animatedBubble != null)
            {
                animatedBubble.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);
                animatedBubble.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);
                StartCoroutine(GetComponent<CanvasGroup>().Fade(1f, 0.05f));
            }
            _active = true;
        }
        
        if (textSpeed > 0)
        {
            StartCoroutine(AnimateText(t, text, onComplete, minWait));
        }
        else
        {
            onComplete();
        }
    }

    public bool TappedContinue()
    {
        bool touches = Input.GetMouseButtonDown(0);
        // Debug builds also accept three or more touches as a tap.
        if (Debug.isDebugBuild) touches = touches || Input.touchCount >= 3;

        // Clicks in the top-left corner are ignored: on a 1920x1080 screen a click with x at most
        // 240 and y at least 990 fails both tests.
        touches = touches
            && (
                (Input.mousePosition.x > Screen.width / 8f)
                || (Input.mousePosition.y < Screen.height * 11f / 12f)
            );

        return touches && !isGamePaused && Time.time - _lastTimePaused > 0.1f;
    }

    IEnumerator AnimateText(Text t, string text, System.Action onComplete, float minWait = 0f)
    {
        if (bobbingArrow != null) bobbingArrow.gameObject.SetActive(false);

        _textProgress = 0;
        string colorString = "<color=#0000>";
        // The builder holds text plus a trailing close tag, with colorString sitting at the
        // current progress index; everything after that tag takes its colour, so moving the tag
        // forward reveals text.
        _stringBuilder = new StringBuilder(text, text.Length + 20);
        _stringBuilder.Insert(0, colorString);
        _stringBuilder.Append("</color>");
        t.text = _stringBuilder.ToString();

        float startTime = Time.time;

        yield return new WaitForSeconds(0.1f);

        // Runs until every character is revealed and at least 0.5 s have passed since the start; a
        // tap sets startTime to 0 so the time test ends too.
        while (_textProgress < text.Length || 0.5f - (Time.time - startTime) > 0)
        {
            // The colour tag is taken out first so builder indices match text indices for the
            // substring and tag search below.
            _stringBuilder.Remove((int) _textProgress, colorString.Length);
            float oldTextProgress = _textProgress;

            if (TappedContinue() && (Time.time - startTime) > minWait)
            {
                _textProgress = text.Length;
                startTime = 0f;
            }
            else
            {
                // At 500 characters per second and a 0.016 s frame, progress advances 8 characters
                // per frame.
                _textProgress = Mathf.MoveTowards(_textProgress, text.Length, Time.deltaTime * textSpeed);
            }


            string addedText = _stringBuilder.ToString().Substring((int)oldTextProgress, (int)_textProgress - (int)oldTextProgress);
            // Bit of a hack, made to safeguard halting text
            if (addedText.Contains("<"))
            {
                // When the newly revealed slice holds a '<', progress jumps past the matching '>',
                // so the colour tag never lands inside a rich-text tag: for "a<b>c" moving from 0
                // to 2, the tag spans 1 to 3 and progress becomes 4.
                int tagStart = text.IndexOf("<", (int)oldTextProgress);
                if (tagStart >= 0)
                {
                    int tagEnd = text.IndexOf(">", tagStart+1);
                    if (tagEnd > 0)
                    {
                        _textProgress = tagEnd + 1;
                    }
                }
            }
               

            _stringBuilder.Insert((int) _textProgress, colorString);
            t.text = _stringBuilder.ToString();

            while (isGamePaused) yield return null;
            
            yield return null;
        }

        if (bobbingArrow != null) bobbingArrow.gameObject.SetActive(true);

        onComplete();
    }

    public void WaitForInput(System.Action onDone)
    {
        StartCoroutine(_WaitForInput(onDone));
    }

    IEnumerator _WaitForInput(System.Action onDone)
    {
        while (!TappedContinue())
        {
            yield return null;
        }

        // The tap is confirmed with a sound before the arrow hides and onDone runs.
        RalraniaGameInstance.current.PlaySFX(RalraniaCommonAudio.Instance.SpeechBubbleTap, 0.1f);

        if (bobbingArrow != null) bobbingArrow.gameObject.SetActive(false);

        onDone();
    }

    public void Hide()
    {
        // Clearing _active makes the next ShowText collapse and fade the bubble in again.
        _active = false;
        // A bubble with animatedBubble stays active and fades out; one without it is simply
        // deactivated.
        if (animatedBubble != null)
        {
            textObject.text = string.Empty;
            altTextObject.text = string.Empty;
            StartCoroutine(GetComponent<CanvasGroup>().Fade(0, 0.05f));

            if (tail != null)
            {
                tail.GetComponent<Image>().CrossFadeAlpha(0f, 0.05f, false);
            }

            if (nameParentObject != null)
            {
                nameParentObject.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InQuad);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
