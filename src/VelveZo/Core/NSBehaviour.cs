using UnityEngine;

namespace VelveZo.Core
{
    /// <summary>
    /// Base class for MonoBehaviour that adds cached transform access and helper methods.
    /// </summary>
    public abstract class NSBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Cached on first use, which saves a GetComponent call on each later access.
        /// </summary>
        private Transform _transform;

        //- Transform Passthrough Properties
        public new Transform    transform           { get { if (_transform == null)  _transform = GetComponent<Transform>(); return _transform; } }
        public Vector3          position            { get { return transform.position; }            set { transform.position = value; } }
        public Vector3          localPosition       { get { return transform.localPosition; }       set { transform.localPosition = value; } }
        /// <summary>
        /// Setting this keeps the current z. The getter returns a Vector2, so the z it gives back
        /// is 0.
        /// </summary>
        public Vector3          position2D          { get { return new Vector2(position.x, position.y); }       set { position = new Vector3(value.x, value.y, position.z); } }
        public Vector3          localPosition2D     { get { return new Vector2(localPosition.x, localPosition.y); }set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Quaternion       rotation            { get { return transform.rotation; }            set { transform.rotation = value; } }
        public Quaternion       localRotation       { get { return transform.localRotation; }       set { transform.localRotation = value; } }
        /// <summary>
        /// Setting this replaces the whole rotation with a pure Z rotation, so x and y rotation are
        /// dropped. The getter gives back a value in 0..360.
        /// </summary>
        public float            rotationZ           { get { return rotation.eulerAngles.z; }        set { rotation = Quaternion.Euler(0f, 0f, value); } }
        public Vector3          eulerAngles         { get { return rotation.eulerAngles; }          set { rotation = Quaternion.Euler(value); } }
        public Vector3          localEulerAngles    { get { return localRotation.eulerAngles; }     set { localRotation = Quaternion.Euler(value); } }
        public Vector3          localScale          { get { return transform.localScale; } set { transform.localScale = value; } }
        public Vector3          lossyScale          { get { return transform.lossyScale; } }

        //- Additional Properties
        /// <summary>
        /// Determines if the GameObject is an active instance in the Unity game hierarchy. Differs from gameObject.activeSelf in that this will return false if even one parent gameObject is inactive.
        /// </summary>
        public bool isActiveInHierarchy { get { return gameObject.activeInHierarchy; } }

        // Rotates around the Z axis, adding the amount to the rotation.
        public void RotateZ(float amount)
        {
            // Goes through rotationZ, so any x and y rotation is lost. For example, 350 + 20 gives
            // Euler z 370, which reads back as 10.
            rotationZ += amount;
        }

        public void SetActive(bool active) { gameObject.SetActive(active); }

        //- Child Methods 
        public void SetChildrenActive(bool active)
        {
            // Only direct children are affected. Grandchildren keep their own active state.
            foreach(Transform t in transform) { t.gameObject.SetActive(active); }
        }

        //- Component Methods
        public T    AddComponent<T>() where T : Component { return gameObject.AddComponent<T>(); }
    }
}
