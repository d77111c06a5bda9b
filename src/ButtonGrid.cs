/*
 * Empty component; it adds no behaviour to its GameObject.
 */
using UnityEngine;

public class ButtonGrid : MonoBehaviour {
}
