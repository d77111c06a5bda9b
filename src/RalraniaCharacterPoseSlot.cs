/*
 * Holds at most one character object at a time, parenting it under this slot and fitting it to the
 * slot's rect. Prep clears the previous occupant, then reparents, activates and resets the new
 * one. The animation helpers forward to the character's Animator and do nothing when the slot is
 * empty or the object has no Animator.
 */
using UnityEngine;

public class RalraniaCharacterPoseSlot : MonoBehaviour
{
    [SerializeField]
    bool flip = false;

    GameObject _current;
    public GameObject current { get { return _current; } }

    public bool isOccupied { get { return _current != null; } }

    public void Clear()
    {
        if (_current != null)
        {
            // The object is deactivated only while still parented here. Once another slot's Prep
            // has taken it, this slot just drops its reference and leaves it visible.
            if (_current.transform.parent == this.transform)
                _current.gameObject.SetActive(false);
            _current = null;
        }
    }

    public void Prep(GameObject characterObject)
    {
        Clear();
        if (characterObject != null)
        {
            _current = characterObject;

            _current.transform.SetParent(this.transform);

            _current.SetActive(true);
            if (_current.GetComponent<FillRectWithMesh>() != null)
            {
                // Set before Setup below, which reads flip when computing scale and position.
                _current.GetComponent<FillRectWithMesh>().flip = flip;
            }

            if (_current.GetComponent<RectTransform>() != null)
            {
                // Zero offsets size the RectTransform to its anchors. FillRectWithMesh.Setup, when
                // present and the slot has a RectTransform, then replaces this scale and position.
                _current.transform.localScale = flip ? new Vector3(-1, 1, 1) : Vector3.one;
                _current.transform.localPosition = Vector3.zero;
                _current.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                _current.GetComponent<RectTransform>().offsetMax = Vector2.zero;
            }
            
            if (_current.GetComponent<FillRectWithMesh>() != null)
            {
                _current.GetComponent<FillRectWithMesh>().Setup();
            }
        }
    }

    public void PlayAnimationOnCharacter(string anim)
    {
        if (_current != null && _current.GetComponent<Animator>() != null)
        {
            // 0.2 is the CrossFade transition duration, normalized to the target state's length.
            _current.GetComponent<Animator>().CrossFade(anim, 0.2f);
        }
    }

    public void PlayAnimationOnCharacter(int layer, string anim)
    {
        if (_current != null && _current.GetComponent<Animator>() != null)
        {
            _current.GetComponent<Animator>().CrossFade(anim, 0.2f, layer);
        }
    }

    public void TriggerAnimation(string trigger)
    {
        if (_current != null && _current.GetComponent<Animator>() != null)
        {
            _current.GetComponent<Animator>().SetTrigger(trigger);
        }
    }
}
