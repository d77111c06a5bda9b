/*
 * Asset holding a main color plus pressed, highlighted and disabled colors that UIColorizer
 * applies to UI elements.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "ColorScheme", menuName = "Ralrania/UI/Color Scheme", order = 1)]
public class UIColorScheme : ScriptableObject
{
    public Color MainColor;

    [Header ("Button Colors")]
    public Color ButtonHighlightColor;
    public Color ButtonPressedColor;
    public Color ButtonDisabledColor;
}
