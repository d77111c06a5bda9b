/*
 * Keeps one shot on screen at a time and switches between shots with a chosen transition. Shots
 * are instantiated from the shot database once per ID, parked inactive far from the origin in
 * _loadedShots, and reactivated when shown; a shot that was never cached is destroyed instead of
 * hidden when it leaves. ShowShot picks the transition, the transition paths swap _currentShot
 * through SwitchToShot or FadeToShot, and RemoveShotDelayed retires the outgoing shot later.
 * _transitionState stays Transitioning until the chosen transition ends, which WaitForTransition
 * polls, and a shot must be loaded with LoadShot before ShowShot can show it by ID.
 */
using System.Collections;
using System.Collections.Generic;
using VelveZo.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum RalraniaShotTransitionState
{
    ShowingShot, 
    Transitioning
}

public class RalraniaShotManager
{
    private RalraniaShot _currentShot;
    private RalraniaShotTransitionState _transitionState;
    /// <summary>
    /// Handed to each RalraniaCharacterShot as its costumeOverrides every time that shot is
    /// switched to.
    /// </summary>
    public List<BustOverride> bustOverrides = new List<BustOverride>();

    /// <summary>
    /// Cache of inactive instances by shot ID; whether a leaving shot is in here decides if it is
    /// hidden or destroyed.
    /// </summary>
    private Dictionary<string, RalraniaShot> _loadedShots = new Dictionary<string, RalraniaShot>();

    public RalraniaShot currentShot
    {
        get { return _currentShot; }
    }

    /// <summary>
    /// Started through AsyncHelper under "game"; the coroutine is returned so callers can yield on
    /// it.
    /// </summary>
    public Coroutine LoadShot(string shotID)
    {
        return AsyncHelper.StartCoroutine(LoadShotAsync(shotID), "game");
    }

    /// <summary>
    /// Clears without a transition: a cached shot is only deactivated so it can be shown again,
    /// while an instance made outside the cache is destroyed.
    /// </summary>
    public void ClearShot()
    {
        if (_currentShot != null)
        {
            if (_loadedShots.ContainsValue(_currentShot))
            {
                _currentShot.gameObject.SetActive(false);
            }
            else
            {
                GameObject.Destroy(_currentShot.gameObject);
            }

            _currentShot = null;
        }
    }

    /// <summary>
    /// Relies on LoadShot caching synchronously so the lookup below finds the instance. If the
    /// cached shot is not a RalraniaCharacterShot, the cast gives null and nothing is loaded.
    /// </summary>
    public void PreloadCharacterBust(string charID, string costumeID = "")
    {
        LoadShot("527758623");
        RalraniaCharacterShot characterShot = _loadedShots["527758623"] as RalraniaCharacterShot;

        if (characterShot == null)
        {
            Debug.LogError("CHARACTER SHOT IS MISSING! Problem pre-loading character busts");
            return;
        }

        characterShot.LoadCharacter(charID, costumeID);
    }

    /// <summary>
    /// Forces the first ShowShot to a cut, whatever transition is asked for.
    /// </summary>
    private bool _isFirstShot = true;
    
    public IEnumerator LoadShotAsync(string shotID)
    {
        RalraniaShot shotPrefab = RalraniaShotDatabase.main.GetEntry(shotID).shotPrefab;

        // Only the first load of an ID instantiates; later loads of the same ID do nothing, so
        // repeated calls never add a duplicate key.
        if (!_loadedShots.ContainsKey(shotID))
        {
            // Spawned at (1000, 1000) and deactivated at once, so the copy stays hidden until
            // SwitchToShot or FadeToShot turns it on.
            RalraniaShot shotInstance = GameObject.Instantiate(shotPrefab, new Vector3(1000f, 1000f), Quaternion.identity);
            shotInstance.gameObject.SetActive(false);

            _loadedShots.Add(shotID, shotInstance);
        }

        yield break;
    }

    /// <summary>
    /// Gives the outgoing shot time to finish before it goes; the null check covers a shot
    /// destroyed during the wait, and a shot made current again during the wait stays.
    /// </summary>
    private IEnumerator RemoveShotDelayed(RalraniaShot shot, float additionalWait = 0f)
    {
        yield return new WaitForSeconds(shot.deleteDelay + additionalWait);

        if (shot != null && shot != _currentShot)
        {
            if (_loadedShots.ContainsValue(shot))
            {
                shot.gameObject.SetActive(false);
            }
            else
            {
                GameObject.Destroy(shot.gameObject);
            }
        }
    }

    public RalraniaShot GetTitleCard()
    {
        // Same caching as LoadShotAsync for the fixed title-card ID, done immediately; the
        // returned instance is still inactive.
        RalraniaShot shotPrefab = RalraniaShotDatabase.main.GetEntry("889009584").shotPrefab;

        if (!_loadedShots.ContainsKey("889009584"))
        {
            RalraniaShot shotInstance = GameObject.Instantiate(shotPrefab, new Vector3(1000f, 1000f), Quaternion.identity);
            shotInstance.gameObject.SetActive(false);

            _loadedShots.Add("889009584", shotInstance);
        }

        return _loadedShots["889009584"];
    }

    public void ShowShot(string shotID, RalraniaShotTransitionType shotType)
    {
        // An entry whose object has been destroyed also counts as not loaded, since Unity's
        // overloaded null check is true for it.
        if (_loadedShots.ContainsKey(shotID) && _loadedShots[shotID] != null)
        {
            ShowShot(_loadedShots[shotID], shotType);
        }
        else
        {
            Debug.Log("shot " + shotID + " not loaded!");
        }
    }

    public void ShowShot(RalraniaShot shot, RalraniaShotTransitionType shotType)
    {
        if (_isFirstShot)
        {
            shotType = RalraniaShotTransitionType.Cut;
            _isFirstShot = false;
        }

        // Set before the switch so WaitForTransition holds callers until the chosen branch sets it
        // back.
        _transitionState = RalraniaShotTransitionState.Transitioning;

        switch (shotType)
        {
            case RalraniaShotTransitionType.Cut:
                SwitchToShot(shot);
                _transitionState = RalraniaShotTransitionState.ShowingShot;
                break;
            case RalraniaShotTransitionType.Crossfade:
                // Crossfade keeps the state Transitioning for the 0.65 s of FadeToShot; it returns
                // to ShowingShot in the callback handed to AsyncHelper.
                AsyncHelper.StartCoroutine(FadeToShot(shot, 0.65f), () =>
                {
                    _transitionState = RalraniaShotTransitionState.ShowingShot;
                }, "game");
                break;
            case RalraniaShotTransitionType.Fade:
                // Fade goes to black over 0.5 s, swaps the shot while the screen is black, then
                // fades back in over 0.5 s, so the state stays Transitioning for about a second.
                AsyncHelper.StartCoroutine(ColorCard.FadeToBlack(0.5f), () =>
                {
                    SwitchToShot(shot);
                    AsyncHelper.StartCoroutine(ColorCard.FadeToPicture(0.5f, 0f), () =>
                    {
                        _transitionState = RalraniaShotTransitionState.ShowingShot;
                    }, "game");
                }, "game");
                break;
            case RalraniaShotTransitionType.Slide:
                SwitchToShot(shot);
                _transitionState = RalraniaShotTransitionState.ShowingShot;
                break;
            case RalraniaShotTransitionType.Journal:
                SwitchToShot(shot);
                // Journal switches at once but reports the transition as running for another 0.3
                // s.
                AsyncHelper.StartCoroutine(new WaitForSeconds(0.3f), () =>
                {
                    _transitionState = RalraniaShotTransitionState.ShowingShot;
                }, "game");
                break;
            default:
                SwitchToShot(shot);
                _transitionState = RalraniaShotTransitionState.ShowingShot;
                break;
        }
    }

    private IEnumerator FadeToShot(RalraniaShot shot, float duration)
    {
        // The outgoing shot is told it is leaving and retired after its deleteDelay plus an extra
        // second.
        if (_currentShot != shot && _currentShot != null)
        {
            _currentShot.OnSwitchedFrom();
            AsyncHelper.StartCoroutine(RemoveShotDelayed(_currentShot, 1f), "game");
        }

        // A shot in no loaded scene is a prefab asset, so a scene copy is made; that copy is not
        // cached and is destroyed when it leaves.
        if (!shot.gameObject.scene.IsValid())
        {
            shot = GameObject.Instantiate(shot);
        }

        if (shot is RalraniaCharacterShot)
            (shot as RalraniaCharacterShot).costumeOverrides = bustOverrides;

        if (_currentShot != null)
        {
            if (_currentShot.GetComponent<Canvas>())
            {
                // Raising the old shot's sorting order by 5 keeps it drawn over the new one while
                // its CanvasGroup fades out, which produces the crossfade.
                _currentShot.GetComponent<Canvas>().sortingOrder += 5;
            }

            if (_currentShot.GetComponent<CanvasGroup>())
            {
                AsyncHelper.StartCoroutine(_currentShot.GetComponent<CanvasGroup>().Fade(0, duration), "game");
            }
        }

        _currentShot = shot;
        _currentShot.gameObject.SetActive(true);
        _currentShot.Clear();
        _currentShot.OnSwitchedTo();

        yield return new WaitForSeconds(duration);
    }

    private void SwitchToShot(RalraniaShot shot)
    {
        // In the scene with build index 0 no switch happens at all, yet ShowShot still runs its
        // state changes.
        if (SceneManager.GetActiveScene().buildIndex == 0)
            return;

        // Re-showing the current shot skips the leave and removal steps but still runs Clear and
        // OnSwitchedTo.
        if (_currentShot != shot && _currentShot != null)
        {
            _currentShot.OnSwitchedFrom();
            AsyncHelper.StartCoroutine(RemoveShotDelayed(_currentShot), "game");
        }

        if (!shot.gameObject.scene.IsValid())
        {
            shot = GameObject.Instantiate(shot);
        }

        if (shot is RalraniaCharacterShot)
            (shot as RalraniaCharacterShot).costumeOverrides = bustOverrides;

        _currentShot = shot;
        _currentShot.gameObject.SetActive(true);
        _currentShot.Clear();
        _currentShot.OnSwitchedTo();
    }

    public IEnumerator WaitForTransition()
    {
        // Ends at once when no shot is current, so callers never wait on an empty manager.
        while (_currentShot != null && _transitionState == RalraniaShotTransitionState.Transitioning)
        {
            yield return null;
        }
    }
}
