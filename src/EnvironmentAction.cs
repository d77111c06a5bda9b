/*
 * Makes a tappable interaction point: a line drawn along a curve and a button that pops in beside
 * it. Start reads the curve from a child EdgeCollider2D and loads the button canvas from
 * Resources. The first Show draws the line in, pops the button and hides every other action. A
 * further Show, or a button click, runs InvokeSequence, which blocks scene input, shakes the
 * button, fires OnClick and then hides. Hide retracts the line and shrinks the button, but it is
 * ignored while an invoke runs.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;

public class EnvironmentAction : MonoBehaviour
{
    [Header("Button")]
    public string ActionText = "Interact";
    /// <summary>
    /// Not serialized, so the button tilt stays within plus or minus 5 degrees.
    /// </summary>
    float AngleRandomness = 5;
    public Vector2 ButtonCanvasSize = new Vector2(450, 80);
    public UnityEvent OnClick;

    [Space]
    public Transform ButtonParent;

    [Header("Line")]
    public int LineSubdivisions = 20;
    public float LineShowTime = 1;
    public float LineHideTime = 0.5f;
    public AnimationCurve LineWidthCurve;
    public Material LineMaterial;

    EdgeCollider2D _lineShape;
    LineRenderer _line;
    List<Vector3> _lineCurvePoints;
    EnvironmentActionButtonCanvas _buttonCanvas;
    bool _isShowing;
    /// <summary>
    /// Set for the whole invoke, so repeated clicks do nothing and Hide is held off until OnClick
    /// has fired.
    /// </summary>
    bool _isInvoking;

    public bool IsShowing
    {
        get { return _isShowing; }
    }

    void Start()
    {
        SetupLine();

        var instantiatedCanvas = (GameObject)Instantiate(Resources.Load("EnvironmentActionButtonCanvas"));
        _buttonCanvas = instantiatedCanvas.GetComponent<EnvironmentActionButtonCanvas>();
        _buttonCanvas.transform.SetParent(ButtonParent, false);
        _buttonCanvas.RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ButtonCanvasSize.x);
        _buttonCanvas.RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ButtonCanvasSize.y);
        _buttonCanvas.ActionButton.transform.localScale = Vector3.zero;
        _buttonCanvas.ActionButtonText.text = ActionText;
        _buttonCanvas.ActionButton.onClick.AddListener(() => InvokeSequence());
        _isShowing = false;
    }

    void SetupLine()
    {
        // Requires an EdgeCollider2D on a child. Without one, the next line throws.
        _lineShape = gameObject.GetComponentsInChildren<EdgeCollider2D>().Where(x => x.gameObject != gameObject).FirstOrDefault();
        // The collider only supplies the authored points: it is disabled here and destroyed once
        // they are read. The renderer goes on the collider's object so that the local-space points
        // line up.
        _lineShape.enabled = false;
        _line = _lineShape.gameObject.AddComponent<LineRenderer>();
        _line.enabled = false;
        _line.material = LineMaterial;
        _line.widthCurve = LineWidthCurve;
        _line.textureMode = LineTextureMode.Tile;
        _line.useWorldSpace = false;
        // Collider points are 2D; they are cast to Vector3 with z 0 before being resampled with
        // LineSubdivisions.
        _lineCurvePoints = CatmullRom.PointsToVectorArray(_lineShape.points.Select(x => (Vector3)x).ToList(), LineSubdivisions);

        Destroy(_lineShape);
    }

    IEnumerator LineShowSequence()
    {
        // Reveals one point per interval; with LineShowTime 1 and 50 points, that is 0.02 seconds
        // a point.
        float interval = LineShowTime / _lineCurvePoints.Count;
        var points = new List<Vector3>();
        points.Add(_lineCurvePoints[0]);
        _line.enabled = true;
        float lastUpdateTime = Time.time;
        while (points.Count < _lineCurvePoints.Count)
        {
            float timeSinceLastUpdate = Time.time - lastUpdateTime;
            // Adds as many points as whole intervals have passed, then advances lastUpdateTime by
            // just those intervals and carries the remainder. For example, after 0.05 seconds at
            // 0.02, two points go in and 0.01 carries over, so the reveal keeps pace with time
            // rather than frame rate.
            int pointsToAdd = Mathf.Min(_lineCurvePoints.Count - points.Count, (int)(timeSinceLastUpdate / interval));
            points.AddRange(_lineCurvePoints.GetRange(points.Count, pointsToAdd));
            lastUpdateTime += pointsToAdd * interval;
            _line.positionCount = points.Count;
            _line.SetPositions(points.ToArray());
            yield return new WaitForSeconds(interval);
        }
    }

    IEnumerator LineHideSequence()
    {
        float interval = LineHideTime / _lineCurvePoints.Count;
        var points = new List<Vector3>(_lineCurvePoints);
        int pointsToRemove = 0;
        float lastUpdateTime = Time.time;
        while (points.Count > 0)
        {
            float timeSinceLastUpdate = Time.time - lastUpdateTime;
            pointsToRemove = Mathf.Min(points.Count, (int)(timeSinceLastUpdate / interval));
            // Removes points from the front, so the line retracts from its first point toward its
            // last, at the same time-based rate as the reveal.
            points.RemoveRange(0, pointsToRemove);
            lastUpdateTime += pointsToRemove * interval;
            _line.positionCount = points.Count;
            _line.SetPositions(points.ToArray());
            yield return new WaitForSeconds(interval);
        }
        _line.enabled = false;
    }

    public void Show()
    {
        if (!_isShowing)
        {
            StartCoroutine(LineShowSequence());

            _buttonCanvas.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-AngleRandomness, AngleRandomness));
            _buttonCanvas.ActionButton.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);

            HideAllExcept(this);
            _isShowing = true;
            RalraniaGameInstance.current.PlaySFX(RalraniaCommonAudio.Instance.EnvironmentActionShow, 0.08f);
        }
        else
        {
            // A Show on an action that is already showing counts as choosing it.
            InvokeSequence();
        }
    }

    public void InvokeSequence()
    {
        if (!_isInvoking)
        {
            _isInvoking = true;
            // The blocker is optional; with none in the scene, input is not blocked.
            if(EnvironmentInputBlocker.Instance != null)
            {
                EnvironmentInputBlocker.Instance.BlockInput = true;
            }
            var sequence = DOTween.Sequence();
            sequence.OnComplete(() =>
            {
                // Input stays blocked one more second after the punch ends; the true flag makes
                // this delay ignore time scale.
                DOVirtual.DelayedCall(1f, () =>
                {
                    if(EnvironmentInputBlocker.Instance != null)
                    {
                        EnvironmentInputBlocker.Instance.BlockInput = false;
                    }
                }, true);
                // Cleared before Hide, because Hide does nothing while _isInvoking is set.
                _isInvoking = false;
                OnClick.Invoke();
                Hide();
            });
            // The one-second punch sets the sequence length, so OnClick fires after it ends.
            sequence.Append(ButtonParent.DOPunchPosition(Vector3.up * 0.1f, 1, 10, 1, false));
            RalraniaGameInstance.current.PlaySFX(RalraniaCommonAudio.Instance.ChoiceMade, 0.08f);
        }
    }

    public static void HideAllExcept(EnvironmentAction action)
    {
        var actions = FindObjectsOfType<EnvironmentAction>().Where(x => x != action);
        foreach (var a in actions)
            a.Hide();
    }

    /// <summary>
    /// Instance wrapper over the static HideAll, so it can be picked as a persistent UnityEvent
    /// listener in the inspector.
    /// </summary>
    public void HideAllActions()
    {
        HideAll();
    }

    public static void HideAll()
    {
        var actions = FindObjectsOfType<EnvironmentAction>();
        foreach (var a in actions)
            a.Hide();
    }

    public void Hide()
    {
        if (_isShowing && !_isInvoking)
        {
            StartCoroutine(LineHideSequence());
            _buttonCanvas.ActionButton.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack);
            _isShowing = false;
            RalraniaGameInstance.current.PlaySFX(RalraniaCommonAudio.Instance.EnvironmentActionHide, 0.08f);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        var edgeCollider = gameObject.GetComponentsInChildren<EdgeCollider2D>().Where(x => x.gameObject != gameObject).FirstOrDefault();
        if (edgeCollider != null)
        {
            List<Vector3> points = null;
            // Uses the points built at runtime if present; in the editor before Start, they are
            // resampled from the collider on every redraw.
            if (_lineCurvePoints != null && _lineCurvePoints.Count > 0)
            {
                points = _lineCurvePoints;
            }
            else
            {
                var rawPoints = edgeCollider.points.Select(x => (Vector3)x).ToList();
                points = CatmullRom.PointsToVectorArray(rawPoints, LineSubdivisions);
            }

            if (points.Count > 1)
            {
                Gizmos.matrix = edgeCollider.transform.localToWorldMatrix;
                for (int i = 1; i < points.Count; i++)
                {
                    Gizmos.DrawLine(points[i - 1], points[i]);
                }
            }
        }

        // Outlines the button canvas size in the button parent's space, then joins the button and
        // collider positions in this object's space.
        if(ButtonParent != null)
        {
            Gizmos.matrix = ButtonParent.localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero, ButtonCanvasSize);
        }

        if(ButtonParent != null && edgeCollider != null)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawLine(ButtonParent.localPosition, edgeCollider.transform.localPosition);
        }
    }
}
