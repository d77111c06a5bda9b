/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class JumpToSceneButton : MonoBehaviour {
}
