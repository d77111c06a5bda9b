/*
 * Empty component whose constructor, Start and Update do nothing.
 */
using UnityEngine;

public class UIEpisodeView : MonoBehaviour
{
    public UIEpisodeView ()
    {
    }

    void Start ()
    {
    }

    void Update ()
    {
    }
}
