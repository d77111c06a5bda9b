/*
 * Each frame stretches Expander's top edge by however far the scroll content is pulled below zero.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIPreventOverscroll : MonoBehaviour
{
    public ScrollRect TargetScrollRect;
    public RectTransform Expander;


    private void LateUpdate()
    {
        Expander.offsetMax = new Vector2(Expander.offsetMin.x, -Mathf.Min(0, TargetScrollRect.content.anchoredPosition.y));
    }
}
