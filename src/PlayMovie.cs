/*
 * Component that holds only a public delay value, default 2.
 */
using UnityEngine;

public class PlayMovie : MonoBehaviour {
    public float delay = 2.0f;
}
