/*
 * Keeps a stack of overlay menus under one parent, with the last entry as the top. Push lays a
 * menu over the open ones, while Show first hides and destroys every open menu and then adds the
 * new one. Each menu gets a back-button action. When a menu hides itself, it is dropped from the
 * stack and from the back-button manager, then destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIOverlayMenuStack : MonoBehaviour
{
    public Transform MenuParent { get; set; }

    private List<UIOverlayMenu> _overlayMenuStack = new List<UIOverlayMenu>();
    public UIOverlayMenu CurrentOverlayMenu
    {
        // The top of the stack is the last list element; this is null when the stack is empty.
        get { return (_overlayMenuStack.Count > 0) ? _overlayMenuStack[_overlayMenuStack.Count - 1] : null; }
    }

    private void Awake()
    {
        MenuParent = transform;
    }

    public void PushOverlayMenu(UIOverlayMenu menu, Action onShowCompleteCallback = null)
    {
        BackButtonManager.Instance.PushAction(menu, () => menu.BackButtonPressed());
        menu.transform.SetParent(MenuParent, false);
        // Making the menu the last sibling draws it above every other child of the parent.
        menu.transform.SetAsLastSibling();

        _overlayMenuStack.Add(menu);

        menu.ShowMenu(onShowCompleteCallback);

        // Runs when the menu closes itself rather than through this stack, keeping the stack and
        // the back-button manager in step with what is on screen.
        menu.OnMenuHideSelf += () =>
        {
            BackButtonManager.Instance.RemoveAction(menu);
            _overlayMenuStack.Remove(menu);
            Destroy(menu.gameObject);
        };
    }

    public void ShowOverlayMenu(UIOverlayMenu menu, Action onShowCompleteCallback = null)
    {
        menu.transform.SetParent(MenuParent, false);
        menu.transform.SetAsLastSibling();

        if (CurrentOverlayMenu != null)
        {
            HideAllOverlayMenus(() =>
            {
                // The new menu joins the stack only after every old menu has finished hiding.
                _overlayMenuStack.Add(menu);

                menu.ShowMenu(onShowCompleteCallback);
            });
        }
        else
        {
            _overlayMenuStack.Add(menu);

            menu.ShowMenu(onShowCompleteCallback);
        }
            

        BackButtonManager.Instance.PushAction(menu, () => menu.BackButtonPressed());
        menu.OnMenuHideSelf += () =>
        {
            BackButtonManager.Instance.RemoveAction(menu);
            _overlayMenuStack.Remove(menu);
            Destroy(menu.gameObject);
        };
    }

    public void HideAllOverlayMenus(Action onHideCompleteCallback = null)
    {
        StartCoroutine(HideAllOverlayMenusRoutine(onHideCompleteCallback));
    }

    private IEnumerator HideAllOverlayMenusRoutine(Action onHideCompleteCallback = null)
    {
        // The stack is snapshotted top-first and then cleared. For a stack [A, B, C], the menus
        // hide one at a time as C, B, A, and CurrentOverlayMenu already reads null while they
        // animate.
        var menusToHide = _overlayMenuStack.AsEnumerable().Reverse().ToList();
        _overlayMenuStack.Clear();

        Debug.Log(string.Format("Hiding {0} menu(s).", menusToHide.Count));

        foreach (var menu in menusToHide)
        {
            bool isMenuHidden = false;
            menu.HideMenu(() =>
            {
                BackButtonManager.Instance.RemoveAction(menu);
                Destroy(menu.gameObject);
                isMenuHidden = true;
            });

            // Polls once per frame until this menu's hide callback has fired, and only then starts
            // hiding the next one.
            while (!isMenuHidden)
            {
                yield return null;
            }
        }

        if (onHideCompleteCallback != null)
        {
            onHideCompleteCallback();
        }
    }

    public void PopOverlayMenu(Action onPopCompleteCallback = null)
    {
        if(CurrentOverlayMenu != null)
        {
            UIOverlayMenu menuToPop = CurrentOverlayMenu;
            // The menu is removed before its hide animation ends, so CurrentOverlayMenu already
            // reports the menu beneath while the animation plays.
            _overlayMenuStack.RemoveAt(_overlayMenuStack.Count - 1);
            menuToPop.HideMenu(() =>
            {
                BackButtonManager.Instance.RemoveAction(menuToPop);
                Destroy(menuToPop.gameObject);

                if (onPopCompleteCallback != null)
                {
                    onPopCompleteCallback();
                }
            });
        }
        else
        {
            Debug.Log("There is no overlay menu to pop.");
        }
    }

    public bool IsShowingOverlay<T>() where T : UIOverlayMenu
    {
        return _overlayMenuStack.Count(x => x is T) > 0;
    }

    public UIOverlayMenu GetOverlayOfType<T>() where T: UIOverlayMenu
    {
        // Returns the lowest matching menu in the stack, or null when none match.
        return _overlayMenuStack.Where(x => x is T).FirstOrDefault();
    }
}
