// Stand-in for Unity's Transform and RectTransform (UnityEngine): hierarchy, poses through the parent chain, and simple rect maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public bool hasChanged { get; set; } = true;
        public Vector3 localPosition { get => _localPosition; set { _localPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => _localRotation; set { _localRotation = value; hasChanged = true; } }
        public Vector3 localScale { get => _localScale; set { _localScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return _parent == null ? m : _parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        static Vector3 Div(Vector3 v, Vector3 s) =>
            new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
            return _parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = _parent == null ? p : _parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(_localRotation) * (q - _localPosition), _localScale);
        }
        public Vector3 TransformVector(Vector3 v)
        {
            var r = _localRotation * Vector3.Scale(_localScale, v);
            return _parent == null ? r : _parent.TransformVector(r);
        }
        public Vector3 InverseTransformVector(Vector3 v)
        {
            var q = _parent == null ? v : _parent.InverseTransformVector(v);
            return Div(Quaternion.Inverse(_localRotation) * q, _localScale);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = _localRotation * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = _localRotation * q; else rotation = q * rotation;
        }
        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // ---- Hierarchy ----
        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t._parent) if (t == parent) return true;
            return false;
        }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t._children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        /// <summary>
        /// A root transform always reports 0 in this stub. Unity gives a root its index among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // On a root this does nothing in this stub. Unity reorders the root among the scene's
            // root objects, so SetAsFirstSibling and SetAsLastSibling have no effect on roots here
            // either.
            if (_parent == null) return;
            var list = _parent._children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var c in _children.ToArray()) c.SetParent(null, true); }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot set the parent of '" + name + "' to one of its own children."); return; }
            var go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            var scene = root.gameObject._scene;
            Unlink();
            if (p != null) { Link(p); go.SetSceneRecursive(p.gameObject._scene); }
            else go.SetSceneRecursive(scene);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Div(scale, p.lossyScale);
            }
            bool now = go.activeInHierarchy;
            if (was != now) { if (now) Engine.Activate(go); else Engine.Deactivate(go); }
        }

        internal void Link(Transform p) { _parent = p; p._children.Add(this); hasChanged = true; }
        internal void Unlink() { _parent?._children.Remove(this); _parent = null; }

        internal virtual void CopyPose(Transform src)
        {
            _localPosition = src._localPosition;
            _localRotation = src._localRotation;
            _localScale = src._localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

        Rect ParentRect => _parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        // The point the anchored position is measured from, in the parent's space.
        Vector2 AnchorRef
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(pr.x + Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x) * pr.width,
                                   pr.y + Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y) * pr.height);
            }
        }

        public Vector2 anchoredPosition
        {
            get { var a = AnchorRef; return new Vector2(localPosition.x - a.x, localPosition.y - a.y); }
            set { var a = AnchorRef; localPosition = new Vector3(value.x + a.x, value.y + a.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = _sizeDelta.x + (_anchorMax.x - _anchorMin.x) * pr.width;
                float h = _sizeDelta.y + (_anchorMax.y - _anchorMin.y) * pr.height;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                var d = value - offsetMin;
                _sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                var d = value - offsetMax;
                _sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, _pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var pr = ParentRect;
            if (axis == Axis.Horizontal) _sizeDelta.x = size - (_anchorMax.x - _anchorMin.x) * pr.width;
            else _sizeDelta.y = size - (_anchorMax.y - _anchorMin.y) * pr.height;
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }

        internal override void CopyPose(Transform src)
        {
            base.CopyPose(src);
            if (src is RectTransform r) { _anchorMin = r._anchorMin; _anchorMax = r._anchorMax; _pivot = r._pivot; _sizeDelta = r._sizeDelta; }
        }
    }
}
