/*
 * Marks a place on screen where one speech bubble appears and creates that bubble on demand. Set
 * instantiates bubblePrefab once under the slot, fits it to the slot's pivot and rect, and hands
 * it the tail base and target positions; later calls return the same bubble until Remove destroys
 * it. Gizmos draw the slot's rectangle and the tail line in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (RectTransform))]
public class RalraniaSpeechBubbleSlot : MonoBehaviour
{
    public RalraniaSpeechBubble bubblePrefab;
    public TextAnchor alignment = TextAnchor.LowerCenter;

    public Transform tailBase, tailTarget;
    public bool hideTail;

    private RalraniaSpeechBubble _currentBubble;
    public RalraniaSpeechBubble currentBubble
    {
        get { return _currentBubble; }
    }

    void Awake()
    {
        // Any Image on the slot is hidden at runtime, so only the bubble shows.
        if (GetComponent<Image>() != null)
        {
            GetComponent<Image>().enabled = false;
        }
        // Tail points are flattened to z = 0 locally before any bubble reads their world
        // positions.
        Vector3 tempPos;
        tempPos = tailBase.transform.localPosition;
        tempPos.z = 0;
        tailBase.transform.localPosition = tempPos;
        tempPos = tailTarget.transform.localPosition;
        tempPos.z = 0;
        tailTarget.transform.localPosition = tempPos;
    }

    public RalraniaSpeechBubble Set()
    {
        if (_currentBubble == null)
        {
            _currentBubble = Instantiate(bubblePrefab);

            // SetParent keeps the world transform, so pivot, position, size and scale are reset
            // next; a zero sizeDelta makes the bubble match its anchors' rectangle.
            _currentBubble.transform.SetParent(transform);
            _currentBubble.GetComponent<RectTransform>().pivot = GetComponent<RectTransform>().pivot;
            _currentBubble.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            _currentBubble.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            _currentBubble.transform.localScale = Vector3.one;

            if (_currentBubble.GetComponent<HorizontalLayoutGroup>() != null)
            {
                _currentBubble.GetComponent<HorizontalLayoutGroup>().childAlignment = alignment;
            }

            _currentBubble.SetTailPosition(tailBase.position, tailTarget.position);
            _currentBubble.HideTail = hideTail;
        }

        return _currentBubble;
    }

    void LateUpdate()
    {
    }

    /// <summary>
    /// _currentBubble is cleared at once, since the bubble is only destroyed at the end of the
    /// frame, so a Set in the same frame makes a new one.
    /// </summary>
    public void Remove()
    {
        if (_currentBubble != null)
            Destroy(_currentBubble.gameObject);
        _currentBubble = null;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 0.5f, 0.5f, 0.6f);
        DrawSlotGizmos();
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        DrawSlotGizmos();
    }

    void DrawSlotGizmos()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector3[] worldCorners = new Vector3[4];

        rectTransform.GetWorldCorners(worldCorners);

        Gizmos.DrawIcon(transform.position, "BubbleSlotAnchor.png", false);

        // Draws the four edges, closing the loop from corner 0 back to corner 3.
        for (int i = 0; i < worldCorners.Length; i++)
        {
            if (i == 0)
            {
                Gizmos.DrawLine(worldCorners[i], worldCorners[worldCorners.Length - 1]);
            }
            else
            {
                Gizmos.DrawLine(worldCorners[i], worldCorners[i - 1]);
            }
        }

        Gizmos.DrawLine(tailTarget.position, tailBase.position);
    }
}
