// Stand-in for Unity's Selectable, Button, Toggle, ToggleGroup, Slider and ColorBlock (UnityEngine.UI): interactive state, callbacks and move navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] Color _normalColor, _highlightedColor, _pressedColor, _disabledColor;

        public Color normalColor { get => _normalColor; set => _normalColor = value; }
        public Color highlightedColor { get => _highlightedColor; set => _highlightedColor = value; }
        public Color pressedColor { get => _pressedColor; set => _pressedColor = value; }
        public Color disabledColor { get => _disabledColor; set => _disabledColor = value; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f), highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
        };
    }

    public class Selectable : UIBehaviour, IMoveHandler
    {
        static readonly List<Selectable> _enabled = new List<Selectable>();
        static Selectable() { Engine.Resetting += _enabled.Clear; }

        [SerializeField] bool _interactable = true;
        [SerializeField] ColorBlock _colors = ColorBlock.defaultColorBlock;

        public ColorBlock colors { get => _colors; set => _colors = value; }
        public bool interactable
        {
            get => _interactable;
            set
            {
                if (_interactable == value) return;
                _interactable = value;
                // Turning off the selected object deselects it, as in Unity.
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// Reads only this flag, where Unity also requires every parent CanvasGroup to allow
        /// interaction.
        /// </summary>
        public virtual bool IsInteractable() => _interactable;

        protected override void OnEnable() { base.OnEnable(); _enabled.Add(this); }
        protected override void OnDisable() { _enabled.Remove(this); base.OnDisable(); }

        // Automatic navigation: select the nearest interactable selectable in the move direction.
        public virtual void OnMove(AxisEventData eventData)
        {
            Vector3 dir;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left: dir = Vector3.left; break;
                case MoveDirection.Right: dir = Vector3.right; break;
                case MoveDirection.Up: dir = Vector3.up; break;
                case MoveDirection.Down: dir = Vector3.down; break;
                default: return;
            }
            Selectable next = FindSelectable(transform.rotation * dir);
            if (next != null && next.IsActive()) eventData.selectedObject = next.gameObject;
        }

        Selectable FindSelectable(Vector3 dir)
        {
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (var s in _enabled)
            {
                if (s == this || s == null || !s.IsInteractable()) continue;
                // Measures between transform positions in this stub, where Unity measures from the
                // edge of this object's rect toward each candidate's rect centre, and also skips
                // candidates whose navigation mode is None.
                Vector3 v = s.transform.position - transform.position;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0) continue;
                float score = dot / v.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best;
        }
    }

    // Clicked through ExecuteEvents (pointerClickHandler, submitHandler) or OnPointerClick/OnSubmit directly.
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => _onClick; set => _onClick = value; }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] ToggleGroup _group;
        [SerializeField] bool _isOn;
        [SerializeField] ToggleEvent _onValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }
        public ToggleGroup group { get => _group; set => SetToggleGroup(value, true); }

        // Fires onValueChanged only on a change; a group that may not be all off keeps this one on.
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                // The group takes part here even while the ToggleGroup itself is disabled, where
                // Unity applies it only while the group is active and enabled.
                if (_group != null && IsActive() && (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff)))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(_isOn);
            }
        }

        protected override void OnEnable() { base.OnEnable(); SetToggleGroup(_group, false); }
        protected override void OnDisable() { SetToggleGroup(null, false); base.OnDisable(); }

        void SetToggleGroup(ToggleGroup newGroup, bool setMember)
        {
            ToggleGroup old = _group;
            if (_group != null) _group.UnregisterToggle(this);
            if (setMember) _group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && newGroup != old && isOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    /// <summary>
    /// Nothing here checks the group's state when it starts or is enabled, where Unity's
    /// ToggleGroup turns the first toggle on if none is on and switch-off is not allowed.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool _allowSwitchOff;
        List<Toggle> _toggles;
        List<Toggle> Toggles => _toggles ??= new List<Toggle>();

        public bool allowSwitchOff { get => _allowSwitchOff; set => _allowSwitchOff = value; }

        internal void RegisterToggle(Toggle toggle) { if (!Toggles.Contains(toggle)) Toggles.Add(toggle); }
        internal void UnregisterToggle(Toggle toggle) { Toggles.Remove(toggle); }

        internal void NotifyToggleOn(Toggle toggle)
        {
            // Has no membership check in this stub, where Unity throws ArgumentException for a
            // toggle that is not in this group.
            foreach (var t in Toggles.ToArray()) if (t != toggle) t.isOn = false;
        }

        public bool AnyTogglesOn() => Toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => Toggles.Where(t => t.isOn);

        public void SetAllTogglesOff()
        {
            bool old = _allowSwitchOff;
            _allowSwitchOff = true;
            foreach (var t in Toggles.ToArray()) t.isOn = false;
            _allowSwitchOff = old;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float _minValue, _maxValue = 1f, _value;
        [SerializeField] SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }
        public float minValue { get => _minValue; set { if (_minValue == value) return; _minValue = value; Set(_value); } }
        public float maxValue { get => _maxValue; set { if (_maxValue == value) return; _maxValue = value; Set(_value); } }
        public virtual float value { get => _value; set => Set(value); }

        // Clamped to the range; onValueChanged fires only on a change.
        void Set(float input)
        {
            float v = Mathf.Clamp(input, _minValue, _maxValue);
            if (_value == v) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }
}
