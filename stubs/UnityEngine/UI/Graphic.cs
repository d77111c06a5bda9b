// Stand-in for Unity's Graphic, Image and Text (UnityEngine.UI): colour, material, sprite and text holders, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material _defaultMaterial;

        [SerializeField] Material _material;
        [SerializeField] Color _color = Color.white;
        [SerializeField] bool _raycastTarget = true;

        // Shared by every graphic without its own material, as Unity's default UI material.
        public static Material defaultGraphicMaterial => _defaultMaterial ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };

        public virtual Color color { get => _color; set => _color = value; }
        public virtual Material material { get => _material != null ? _material : defaultGraphicMaterial; set => _material = value; }
        public virtual Material materialForRendering => material;
        public virtual bool raycastTarget { get => _raycastTarget; set => _raycastTarget = value; }

        // Stand-in only: the renderer alpha that CrossFadeAlpha sets (Unity's canvasRenderer alpha); color is left alone, as in Unity.
        public float crossFadeAlpha { get; private set; } = 1f;

        // Applied at once: no caller waits on the fade.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { crossFadeAlpha = alpha; }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] float _fillAmount = 1f;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        [SerializeField] string _text = string.Empty;
        [SerializeField] int _fontSize = 14;

        public virtual string text { get => _text; set => _text = value ?? string.Empty; }
        public int fontSize { get => _fontSize; set => _fontSize = value; }
        // An estimate: one fontSize-high line per text line, no wrapping.
        public virtual float preferredHeight => _text.Length == 0 ? 0f : _text.Split('\n').Length * _fontSize;
    }
}
