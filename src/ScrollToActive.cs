using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Scrolls a UI scroll rect to wherever the selected object is
/// </summary>
public class ScrollToActive : MonoBehaviour
{
    public EventSystem eventSystem;
    public ScrollRect scrollRect;

    private void Update()
    {
        var selected = eventSystem.currentSelectedGameObject;

        // Make sure selected is actually in the scroll rect first
        if (selected != null)
        {
            Transform parent = selected.transform;

            // Walks up the parents. Reaching null means the selection is outside this scroll rect,
            // and the content is left alone.
            while (parent != scrollRect.transform)
            {
                if (parent == null)
                {
                    return;
                }

                parent = parent.parent;
            }

            Vector3 selectedPos = scrollRect.content.InverseTransformPoint(selected.transform.position);

            // Selected offset is above the top
            if (selectedPos.y + scrollRect.content.localPosition.y > 0)
            {
                Vector3 cPos = scrollRect.content.transform.localPosition;

                // Moves the content so the selected item sits at the top edge.
                cPos.y = -selectedPos.y;

                scrollRect.content.transform.localPosition = cPos;
            }
            // Selected offset is below the bottom
            else if (selectedPos.y + scrollRect.content.localPosition.y < -scrollRect.GetComponent<RectTransform>().sizeDelta.y + selected.GetComponent<RectTransform>().sizeDelta.y)
            {
                Vector3 cPos = scrollRect.content.transform.localPosition;

                // Aligns the item's bottom with the viewport's bottom.
                cPos.y = -selectedPos.y - scrollRect.GetComponent<RectTransform>().sizeDelta.y + selected.GetComponent<RectTransform>().sizeDelta.y;

                scrollRect.content.transform.localPosition = cPos;
            }
        }
    }
}
