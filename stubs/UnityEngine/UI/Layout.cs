// Stand-in for Unity's ScrollRect, layout components and CanvasScaler (UnityEngine.UI): their settings, no layout pass runs.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // A drag moves content by the pointer's travel since the drag began, along the enabled axes (canvas scale 1, no clamping).
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform _content;
        [SerializeField] bool _horizontal = true, _vertical = true;
        Vector2 _pointerStart, _contentStart;
        bool _dragging;

        public RectTransform content { get => _content; set => _content = value; }
        public bool horizontal { get => _horizontal; set => _horizontal = value; }
        public bool vertical { get => _vertical; set => _vertical = value; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            _pointerStart = eventData.position;
            _contentStart = _content.anchoredPosition;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            Vector2 pos = _contentStart + (eventData.position - _pointerStart);
            if (!_horizontal) pos.x = _content.anchoredPosition.x;
            if (!_vertical) pos.y = _content.anchoredPosition.y;
            _content.anchoredPosition = pos;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            _dragging = false;
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float _minWidth = -1f, _minHeight = -1f, _preferredWidth = -1f, _preferredHeight = -1f;

        public virtual float minWidth { get => _minWidth; set => _minWidth = value; }
        public virtual float minHeight { get => _minHeight; set => _minHeight = value; }
        public virtual float preferredWidth { get => _preferredWidth; set => _preferredWidth = value; }
        public virtual float preferredHeight { get => _preferredHeight; set => _preferredHeight = value; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset _padding = new RectOffset();
        [SerializeField] TextAnchor _childAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get => _padding; set => _padding = value; }
        public TextAnchor childAlignment { get => _childAlignment; set => _childAlignment = value; }
    }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] Vector2 _cellSize = new Vector2(100f, 100f), _spacing = Vector2.zero;
        [SerializeField] Constraint _constraint = Constraint.Flexible;
        [SerializeField] int _constraintCount = 2;

        public Vector2 cellSize { get => _cellSize; set => _cellSize = value; }
        public Vector2 spacing { get => _spacing; set => _spacing = value; }
        public Constraint constraint { get => _constraint; set => _constraint = value; }
        public int constraintCount { get => _constraintCount; set => _constraintCount = Mathf.Max(1, value); }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] float _aspectRatio = 1f;

        public float aspectRatio { get => _aspectRatio; set => _aspectRatio = value; }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        [SerializeField] ScaleMode _uiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] float _scaleFactor = 1f, _referencePixelsPerUnit = 100f, _matchWidthOrHeight, _fallbackScreenDPI = 96f, _defaultSpriteDPI = 96f;
        [SerializeField] Vector2 _referenceResolution = new Vector2(800f, 600f);
        [SerializeField] ScreenMatchMode _screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] Unit _physicalUnit = Unit.Points;

        public ScaleMode uiScaleMode { get => _uiScaleMode; set => _uiScaleMode = value; }
        /// <summary>
        /// The value is only stored: nothing here applies it to the Canvas, which Unity's
        /// CanvasScaler rescales from these settings in every Update.
        /// </summary>
        public float scaleFactor { get => _scaleFactor; set => _scaleFactor = Mathf.Max(0.01f, value); }
        public float referencePixelsPerUnit { get => _referencePixelsPerUnit; set => _referencePixelsPerUnit = value; }
        public Vector2 referenceResolution { get => _referenceResolution; set => _referenceResolution = value; }
        public ScreenMatchMode screenMatchMode { get => _screenMatchMode; set => _screenMatchMode = value; }
        public float matchWidthOrHeight { get => _matchWidthOrHeight; set => _matchWidthOrHeight = value; }
        public Unit physicalUnit { get => _physicalUnit; set => _physicalUnit = value; }
        public float fallbackScreenDPI { get => _fallbackScreenDPI; set => _fallbackScreenDPI = value; }
        public float defaultSpriteDPI { get => _defaultSpriteDPI; set => _defaultSpriteDPI = Mathf.Max(1f, value); }
    }
}
