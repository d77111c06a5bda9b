/*
 * Hands a drag to a second ScrollRect when the gesture runs across this one's scroll axis, so
 * nested scroll views each take their own drags. OnBeginDrag compares the drag's x and y travel;
 * when the cross-axis wins, it disables this rect and forwards begin, drag and end events to the
 * other one until the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class DualScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{

    public ScrollRect OtherScrollRect;
    private ScrollRect _myScrollRect;
    private bool scrollOther;
    private bool scrollOtherHorizontally; 

    private void Start()
    {
        _myScrollRect = this.GetComponent<ScrollRect>();
        if(OtherScrollRect == null)
        {
            // With none assigned, the search starts from the parent, which skips this object's own
            // ScrollRect.
            OtherScrollRect = this.transform.parent.GetComponentInParent<ScrollRect>();
        }

        // A vertical rect passes sideways drags outward; otherwise vertical drags are passed on.
        scrollOtherHorizontally = _myScrollRect.vertical;

        if (!scrollOtherHorizontally)
        {
            if (!OtherScrollRect.vertical)
            {
                Debug.Log("The other scroll rect doesnt support scrolling vertically");
            }
        }

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // For example, a move 30 px right and 10 px down counts as horizontal.
        float DeltaX = Mathf.Abs(eventData.position.x - eventData.pressPosition.x);
        float DeltaY = Mathf.Abs(eventData.position.y - eventData.pressPosition.y);

        if (scrollOtherHorizontally)
        {
            if (DeltaX > DeltaY)
            {
                scrollOther = true;
                // Kept off for the whole forwarded drag; OnEndDrag turns it back on.
                _myScrollRect.enabled = false;
                OtherScrollRect.OnBeginDrag(eventData);
            }
        }
        else if (DeltaY > DeltaX)
        {
            scrollOther = true;
            _myScrollRect.enabled = false;
            OtherScrollRect.OnBeginDrag(eventData);
        }
    }


    public void OnEndDrag(PointerEventData eventData)
    {
        if (scrollOther)
        {
            scrollOther = false;
            _myScrollRect.enabled = true;
            OtherScrollRect.OnEndDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (scrollOther)
        {
            OtherScrollRect.OnDrag(eventData);
        }
    }
}
