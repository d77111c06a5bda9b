// Stand-in for Unity's Canvas, CanvasGroup and RectOffset (UnityEngine): UI state holders, nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] int _sortingOrder;
        [SerializeField] Camera _worldCamera;

        public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
        public Camera worldCamera { get => _worldCamera; set => _worldCamera = value; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float _alpha = 1f;

        public float alpha { get => _alpha; set => _alpha = value; }
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int _left, _right, _top, _bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { _left = left; _right = right; _top = top; _bottom = bottom; }

        public int left { get => _left; set => _left = value; }
        public int right { get => _right; set => _right = value; }
        public int top { get => _top; set => _top = value; }
        public int bottom { get => _bottom; set => _bottom = value; }
        public int horizontal => _left + _right;
    }
}
