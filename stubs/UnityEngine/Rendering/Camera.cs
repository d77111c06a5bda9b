// Stand-in for Unity's Camera (UnityEngine): draws nothing; screen/world conversions use the Screen size (or target texture) and the camera's transform.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] bool _orthographic;
        [SerializeField] float _orthographicSize = 5f, _fieldOfView = 60f, _nearClipPlane = 0.3f, _farClipPlane = 1000f;
        [SerializeField] RenderTexture _targetTexture;

        public bool orthographic { get => _orthographic; set => _orthographic = value; }
        public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }
        public float fieldOfView { get => _fieldOfView; set => _fieldOfView = value; }
        public float nearClipPlane { get => _nearClipPlane; set => _nearClipPlane = value; }
        public float farClipPlane { get => _farClipPlane; set => _farClipPlane = value; }
        public RenderTexture targetTexture { get => _targetTexture; set => _targetTexture = value; }
        /// <summary>
        /// The whole screen or target texture is used; in Unity, pixelWidth and pixelHeight are
        /// also scaled by the camera's viewport rect, which this stub does not have.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 16f / 9f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Half the view height at the given distance in front of the camera.
        float HalfHeight(float depth) => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0) * depth;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var local = new Vector3((position.x / pixelWidth * 2f - 1f) * h * aspect, (position.y / pixelHeight * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            return new Vector3((local.x / (h * aspect) + 1f) * 0.5f * pixelWidth, (local.y / h + 1f) * 0.5f * pixelHeight, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }
}
