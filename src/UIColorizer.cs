/*
 * Applies a UIColorScheme to whichever Button, Toggle, Image and Text it is set to colorize. It
 * also runs in edit mode, so changes show in the editor. Start applies the serialized scheme when
 * one is set, and assigning ColorScheme applies the new scheme at once. Each apply first fills any
 * missing component references from the same GameObject.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIColorizer : MonoBehaviour
{
    /// <summary>
    /// Also loads values saved under the field name ColorScheme, so scenes that stored the scheme
    /// under that name keep it.
    /// </summary>
    [FormerlySerializedAs ("ColorScheme")]
    [SerializeField]
    private UIColorScheme _colorScheme;

    public bool ColorizeButton;
    public Button ButtonComponent;

    public bool ColorizeToggle;
    public Toggle ToggleComponent;

    public bool ColorizeImage;
    public Image ImageComponent;

    public bool ColorizeText;
    public Text TextComponent;

    void Start ()
    {
        if (_colorScheme != null)
        {
            ApplyColorScheme ();
        }
    }

    public UIColorScheme ColorScheme
    {
        get
        {
            return _colorScheme;
        }

        set
        {
            _colorScheme = value;
            ApplyColorScheme ();
        }
    }

    public void FindComponents ()
    {
        // Only empty references are looked up, so components wired in the inspector, even ones on
        // other objects, are kept.
        if (ButtonComponent == null)
        {
            ButtonComponent = GetComponent<Button> ();
        }
        
        if (ToggleComponent == null)
        {
            ToggleComponent = GetComponent<Toggle> ();
        }

        if (ImageComponent == null)
        {
            ImageComponent = GetComponent<Image> ();
        }

        if (TextComponent == null)
        {
            TextComponent = GetComponent<Text> ();
        }
    }

    public void ApplyColorScheme ()
    {
        FindComponents ();

        // A target is colored only when its flag is set and the component exists. ColorBlock is a
        // struct, so it is read, edited and assigned back. The main color becomes the normal-state
        // color.
        if (ButtonComponent != null && ColorizeButton)
        {
            ColorBlock colorBlock = ButtonComponent.colors;
            colorBlock.normalColor = _colorScheme.MainColor;
            colorBlock.pressedColor = _colorScheme.ButtonPressedColor;
            colorBlock.highlightedColor = _colorScheme.ButtonHighlightColor;
            colorBlock.disabledColor = _colorScheme.ButtonDisabledColor;
            ButtonComponent.colors = colorBlock;
        }

        if (ToggleComponent != null && ColorizeToggle)
        {
            ColorBlock colorBlock = ToggleComponent.colors;
            colorBlock.normalColor = _colorScheme.MainColor;
            colorBlock.pressedColor = _colorScheme.ButtonPressedColor;
            colorBlock.highlightedColor = _colorScheme.ButtonHighlightColor;
            colorBlock.disabledColor = _colorScheme.ButtonDisabledColor;
            ToggleComponent.colors = colorBlock;
        }

        if (ImageComponent != null && ColorizeImage)
        {
            ImageComponent.color = _colorScheme.MainColor;
        }

        if (TextComponent != null && ColorizeText)
        {
            TextComponent.color = _colorScheme.MainColor;
        }
    }
}
