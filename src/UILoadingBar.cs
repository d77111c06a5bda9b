/*
 * SetProgress sets a Slider found on the same object. Every frame, it calls ConnectionError.Show
 * while the device reports no network reachability.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingBar : MonoBehaviour
{
    private Slider _slider;

    void Awake ()
    {
        _slider = GetComponent<Slider> ();
    }

    void Update ()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ConnectionError.Show ();
        }
    }

    public void SetProgress (float progress)
    {
        _slider.value = progress;
    }
}
