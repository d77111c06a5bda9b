/*
 * A 2D object that reacts to pointer clicks through Unity's event system. A click that did not end
 * a drag invokes OnEnded, triggers OnTapped and, if AutoDisable is set, turns the collider off. At
 * start it adds a glint from the GlintPrefab resource, and it can deactivate itself at once based
 * on a boolean game variable. The lowercase message methods are empty receivers for what
 * TapController sends.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;
using VelveZo.Core.GameInstancing;
using VelveZo.JalriRix;
using VelveZo.Triggers;
using UnityEngine.Events;
using VelveZo.Variables;

[RequireComponent(typeof(BoxCollider2D))]
public class Tapable : EventSender, IPointerClickHandler, IBeginDragHandler, IDragHandler
{
    public static bool globalDisable = false;

	[Header("Glint")]
	public bool ShowGlint = true;
	/// <summary>
	/// Copied into the glint's InitialGlintDelay when the glint is created.
	/// </summary>
	public float GlintDelay;

	[Space]
	public bool AutoDisable = true;    

    public UnityEvent OnBegan;
    public UnityEvent OnMoved;
    public UnityEvent OnEnded;
    public UnityEvent OnCanceled;

    [HideInInspector]
    [SerializeField]
    private MessageEvent OnTapped = new MessageEvent();
    private Glint _glint;
    private Collider2D _collider;
    private bool _isDragging;
    private List<EnvironmentAction> _childEnvironmentActions;

    public GameVariableBank checkVarBank;
    [Tooltip("If this passes as true (or false, if checkForFalseInstead is true), this tapable is disabled.")]
    public BooleanGameVariable checkVar;
    public bool checkForFalseInstead;

    [Tooltip("If the variable check passes, run this script.")]
    public JalriRixPlayer runIfVariableChecked;

    public void RestartGlintTiming()
    {
        if (_glint)
        {
            _glint.RestartTimer();
        }
    }

    // Use this for initialization
    public void Start()
    {
        _collider = gameObject.GetComponent<Collider2D>();

        if (_collider)
        {
            CreateGlintPrefab();
        }

        _childEnvironmentActions =
            GetComponentsInChildren<EnvironmentAction>().ToList();

        if (checkVarBank != null && checkVar != null)
        {
            // The check runs only when both the bank and the variable are set. For example, a true
            // variable with checkForFalseInstead off deactivates the tapable; with that option on,
            // only a false variable does.
            bool doCheckValue = GameInstance.current.variables.GetState(checkVarBank, checkVar);
            if (checkForFalseInstead)
            {
                doCheckValue = !doCheckValue;
            }

            if (doCheckValue)
            {
                //If variable check is true, disable the tappable
                DeactivateTapable();
                if (runIfVariableChecked != null)
                {
                    runIfVariableChecked.Run();
                }
            }
        }
    }

    void Update()
    {
        if (_glint)
        {
            // This is recomputed each frame, so turning the collider on or off elsewhere shows or
            // hides the glint.
            _glint.enabled = _collider != null && _collider.enabled;

            if (_childEnvironmentActions.Count > 0)
            {
                _glint.enabled &= !isChildEnvironmentActionShowing;
            }
        }
    }

    private bool isChildEnvironmentActionShowing
    {
        get
        {
            return
                _childEnvironmentActions.Where(x => x.IsShowing)
                .Any();
        }
    }

    public override List<VelveZoBaseEvent> senders
    {
        get
        {
            return new List<VelveZoBaseEvent>
            {
                OnTapped
            };
        }
    }

    //START========================GENERICS========================

    public void began()
    {
    }

    public void moved()
    {
    }

    public void ended()
    {
    }

    public void canceled(){
    }

    private void CreateGlintPrefab()
    {
        if (ShowGlint)
        {
            GameObject glintPrefab =
            Resources.Load("GlintPrefab") as GameObject;

            //Determines the glint z offset
            Vector3 finalPosition =
                gameObject.gameObject.GetComponent<Collider2D>().bounds.center +
                Vector3.back;

            GameObject glintObject =
                Instantiate(
                    glintPrefab,
                    finalPosition,
                    gameObject.transform.rotation,
                    gameObject.transform);

            _glint =
                glintObject.GetComponent<Glint>();

            _glint.transform.localScale = glintPrefab.transform.localScale;

            _glint.InitialGlintDelay = GlintDelay;
        }
    }

    public void ActivateTapable() {
        gameObject.GetComponent<Collider2D>().enabled = true;

        // A glint is created only if none exists, and CreateGlintPrefab still requires ShowGlint
        // to be set.
        if (_glint == null)
        {
            CreateGlintPrefab();
        }
    }

    public void DeactivateTapable() {
        gameObject.GetComponent<Collider2D>().enabled = false;

        // Once Destroy takes effect, _glint compares equal to null, which lets ActivateTapable
        // create a new glint.
        Destroy(_glint);
    }

    //IPointer

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click that ends a drag is ignored. The flag is then cleared so that the next click
        // counts.
        if (!_isDragging)
        {
            OnEnded.Invoke();
            OnTapped.Trigger();

            if (AutoDisable)
            {
                DeactivateTapable();
            }
        }

        _isDragging = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _isDragging = true;
        EnvironmentAction.HideAll();
    }

    public void OnDrag(PointerEventData eventData)
    {
    }
    
	/// <summary>
	/// Adds the same amount to all three axes. For example, a scale of (1,1,1) with 0.2 becomes
	/// (1.2,1.2,1.2).
	/// </summary>
	public void ScaleUp (float amount) {
		this.gameObject.transform.localScale += new Vector3 (amount, amount, amount);
	}

	public void ScaleDown (float amount) {
		this.gameObject.transform.localScale -= new Vector3 (amount, amount, amount);
	}

    ///////========================================================

    protected override void OnSetOwners()
    {
        // Registers OnTapped under its name, with this component as owner and a fixed offset
        // vector.
        OnTapped.SetOwnerInfo("OnTapped", this, new Vector3(25, 0, 0));
    }
}
