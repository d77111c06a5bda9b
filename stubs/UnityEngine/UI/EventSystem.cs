// Stand-in for Unity's UIBehaviour, EventSystem and BaseInputModule (UnityEngine.EventSystems): selection and the input module's per-frame Process.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        // Enabled systems in enabling order; the first one is current and the only one that runs its module.
        static readonly List<EventSystem> _systems = new List<EventSystem>();
        static EventSystem() { Engine.Resetting += _systems.Clear; }

        [SerializeField] GameObject _firstSelected;
        GameObject _currentSelected;
        BaseInputModule _module;
        bool _selecting;

        public static EventSystem current
        {
            get => _systems.Count > 0 ? _systems[0] : null;
            set
            {
                int i = _systems.IndexOf(value);
                // A system that is not in the enabled list is ignored silently in this stub, where
                // Unity logs an error for it.
                if (i < 0) return;
                _systems.RemoveAt(i);
                _systems.Insert(0, value);
            }
        }

        public GameObject firstSelectedGameObject { get => _firstSelected; set => _firstSelected = value; }
        public GameObject currentSelectedGameObject => _currentSelected;

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (_selecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            _selecting = true;
            if (selected != _currentSelected)
            {
                ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.deselectHandler);
                _currentSelected = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            _selecting = false;
        }

        protected override void OnEnable() { base.OnEnable(); _systems.Add(this); }

        protected override void OnDisable()
        {
            if (_module != null) { _module.DeactivateModule(); _module = null; }
            _systems.Remove(this);
            base.OnDisable();
        }

        // Picks the first enabled module that wants to run (activating it takes that frame), else processes the current one.
        protected virtual void Update()
        {
            if (current != this) return;
            var modules = new List<BaseInputModule>();
            foreach (var m in GetComponents<BaseInputModule>()) if (m.IsActive()) modules.Add(m);
            if (!modules.Contains(_module)) _module = null;
            BaseInputModule pick = modules.Find(m => m.IsModuleSupported() && m.ShouldActivateModule());
            if (pick == null && _module == null) pick = modules.Find(m => m.IsModuleSupported());
            if (pick != null && pick != _module)
            {
                if (_module != null) _module.DeactivateModule();
                _module = pick;
                pick.ActivateModule();
                return;
            }
            if (_module != null) _module.Process();
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        AxisEventData _axisEventData;

        protected EventSystem eventSystem => GetComponent<EventSystem>();

        public abstract void Process();
        public virtual bool IsModuleSupported() => true;
        public virtual bool ShouldActivateModule() => enabled && gameObject.activeInHierarchy;
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            if (_axisEventData == null) _axisEventData = new AxisEventData(eventSystem);
            _axisEventData.Reset();
            _axisEventData.moveVector = new Vector2(x, y);
            _axisEventData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return _axisEventData;
        }

        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }
    }
}
