/*
 * Drives one camera through an ordered list of nodes. Only the rig held in current updates. On
 * each LateUpdate, or FixedUpdate when useFixedUpdate is set, it copies its pose onto a child
 * proxy transform and lets each enabled node change the proxy in list order. It then takes the
 * proxy's pose back and raises onAfterCameraUpdate. Nodes are saved as typed JSON strings and
 * rebuilt with a link back to this rig. TransitionTo, CutTo and CutToAt make a rig current, parent
 * the camera under it and reset its nodes. A static lock blocks them all until LockCamera(false)
 * is called or the next scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using VelveZo.Core;

namespace VelveZo.CameraRig{
	public class CameraRig : MonoBehaviour, ISerializationCallbackReceiver{
		private static bool _lockCamera = false;
		
		public static event MessageDelegate onAfterCameraUpdate;
		
		public bool useFixedUpdate;
		public Camera cameraRef;
		public Transform target;
		
		/// <summary>
		/// Unity serializes this list, one string per node, in place of the non-serialized node
		/// list.
		/// </summary>
		[SerializeField, HideInInspector] private List<string> _json = new List<string>();
		[System.NonSerialized] private List<CameraNode> _nodes = new List<CameraNode>();
		private Vector3 _velocity = Vector3.zero;
		
		private Transform _proxyTransform;
		
		public static bool isLocked{
			get{ return _lockCamera; }
		}
		
		public List<CameraNode> nodes{
			get{ return _nodes; }
		}
		
		public Vector3 velocity{
			get{ return _velocity; }
			set{ _velocity = value; }
		}
		
		/// <summary>
		/// CutToAt(Vector3) places an orthographic camera at this z.
		/// </summary>
		private const float ZPOS_IF_ORTHO = -50;
		
		private Camera _cam;
		
		private static CameraRig _current;
		public static CameraRig current{
			get{ return _current; }
		}
		
		public Vector2 orthSizeVector{
			get{
				// Width is the size times the aspect, with the aspect capped near 16:9. A 2:1
				// screen at size 5 gives (8.89, 5).
				if(_cam == null) return Vector2.zero;
				else return new Vector2(_cam.orthographicSize * Mathf.Min(_cam.aspect, 1.777777777f), _cam.orthographicSize);
			}
		}
		public float orthSize{
			get{
				// Without a camera the getter returns 10 and the setter does nothing.
				return _cam == null? 10f : _cam.orthographicSize;
			}
			set{
				if(_cam != null) _cam.orthographicSize = value;
			}
		}
		
		public Vector3 camPosition{
			get{ return this.transform.position; }
			set{ this.transform.position = value; }
		}
		
		public Quaternion camRotation{
			get{ return this.transform.rotation; }
			set{ this.transform.rotation = value; }
		}
		
		private void OnSceneLoaded(Scene scene, LoadSceneMode mode){
			_lockCamera = false;
		}
		
		private void Awake(){
			// Uses ?? on a Unity object, which bypasses Unity's destroyed-object equality, so only
			// a true null falls back to Camera.main.
			_cam = cameraRef ?? Camera.main;
			
			foreach (CameraNode node in _nodes){
				node.OnAwake();
			}
			
			SceneManager.sceneLoaded += OnSceneLoaded;
			
			// Nodes move this child proxy, placed at the rig's origin, instead of the rig.
			// UpdatePosition copies the result back onto the rig.
			GameObject proxyGameObject = new GameObject("_CameraProxy");
			_proxyTransform = proxyGameObject.transform;
			_proxyTransform.SetParent(transform);
			_proxyTransform.localPosition = Vector3.zero;
			_proxyTransform.localRotation = Quaternion.identity;
		}
		
		private void Start(){
			
		}
		
		public void OnBeforeSerialize(){
			_json.Clear();
			foreach(CameraNode node in _nodes){
				_json.Add(JsonUtilityExtension.SerializeWithType(node));
			}
		}
		
		public void OnAfterDeserialize(){
			_nodes.Clear();
			foreach(string nodeJson in _json){
				CameraNode node = JsonUtilityExtension.DeserializeWithType<CameraNode>(nodeJson);
				// Each rebuilt node is linked back to this rig.
				node.SetCameraController(this);
				_nodes.Add(node);
			}
		}
		
		public T GetNode<T>() where T : CameraNode{
			foreach(CameraNode node in _nodes){
				// Returns the first node, in list order, whose type is T or derives from it, or
				// null if none matches.
				if(typeof(T).IsAssignableFrom(node.GetType()))return node as T;
			}
			
			return null;
		}
		
		public static void LockCamera(bool on){
			_lockCamera = on;
		}
		
		/// <summary>
		/// Hands over smoothly by starting from the current rig's pose and velocity. If no rig is
		/// current, it snaps to the target instead.
		/// </summary>
		public void TransitionTo(){
			if(_lockCamera) return;
			
			if(_current != null){
				velocity = _current.velocity;
				ResetTo(_current.camPosition, _current.camRotation);
			}
			else{
				SnapToTarget();
			}
			
			Activate();
		}
		
		public void CutTo(){
			if(_lockCamera) return;
			
			velocity = Vector3.zero;
			
			SnapToTarget();
			Activate();
		}
		
		public void CutToAt(Vector3 pos){
			if(_lockCamera) return;
			
			velocity = Vector3.zero;
			// z carries the orthographic size (see CutToCam); an orthographic camera sits at ZPOS_IF_ORTHO.
			if(_cam.orthographic){
				orthSize = pos.z;
				pos.z = ZPOS_IF_ORTHO;
			}
			ResetTo(pos);
			Activate();
		}
		
		public void CutToAt(Vector3 pos, Quaternion rot){
			if(_lockCamera) return;
			
			velocity = Vector3.zero;
			ResetTo(pos, rot);
			Activate();
		}
		
		/// <summary>
		/// Makes this rig current. LateUpdate and FixedUpdate act only for the current rig, so the
		/// previous one stops updating.
		/// </summary>
		private void Activate(){
			_cam.transform.parent = this.transform;
			_cam.transform.localPosition = Vector3.zero;
			_cam.transform.localRotation = Quaternion.identity;
			_current = this;
			for(int i=0; i < _nodes.Count; i++){
				_nodes[i].OnActivated();
			}
		}
		
		/// <summary>
		/// Unity calls Reset when the component is reset in the editor. Here it re-anchors each
		/// node at the rig's position.
		/// </summary>
		private void Reset(){
			for(int i=0; i < _nodes.Count; i++){
				_nodes[i].ResetTo(camPosition);
			}
		}
		
		private void ResetTo(Vector3 pos){
			camPosition = pos;
			for(int i=0; i < _nodes.Count; i++){
				_nodes[i].ResetTo(camPosition);
			}
		}
		
		/// <summary>
		/// The rig takes both the position and the rotation, but each node is given only the
		/// position.
		/// </summary>
		private void ResetTo(Vector3 pos, Quaternion rot){
			camPosition = pos;
			camRotation = rot;
			for(int i=0; i < _nodes.Count; i++){
				_nodes[i].ResetTo(camPosition);
			}
		}
		
		/// <summary>
		/// Raises onAfterCameraUpdate just as a regular update does, so listeners see the snapped
		/// pose.
		/// </summary>
		private void SnapToTarget(){
			UpdatePositionImmediate();
			if(onAfterCameraUpdate != null) onAfterCameraUpdate();
		}
		
		private void LateUpdate(){
			if(_current == this && !useFixedUpdate){
				UpdatePosition(Time.deltaTime);
				if(onAfterCameraUpdate != null) onAfterCameraUpdate();
			}
		}
		
		private void FixedUpdate(){
			if(_current == this && useFixedUpdate){
				UpdatePosition(Time.fixedDeltaTime);
				if(onAfterCameraUpdate != null) onAfterCameraUpdate();
			}
		}
		
		public void UpdateCameraRef(){
			_cam=GetComponentInChildren<Camera>();
		}
		
		public void UpdatePosition(float delta){
			// Does nothing until Awake has created the proxy.
			if(_proxyTransform == null) return;
			
			_proxyTransform.position = camPosition;
			
			_proxyTransform.rotation = camRotation;
			
			for(int i=0; i<_nodes.Count; i++){
				// Outside play mode only nodes with simulateInEditor run. If a node makes another
				// rig current, the loop stops, but the proxy pose reached so far is still applied
				// below.
				if(_nodes[i].enabled && (Application.isPlaying || _nodes[i].simulateInEditor)){
					_nodes[i].UpdatePositionTransform(_proxyTransform, delta);
					if(_current != this) break;
				}
			}
			
			Vector3 pos = _proxyTransform.position;
			Quaternion rot = _proxyTransform.rotation;
			
			camPosition = pos;
			camRotation = rot;
		}
		
		/// <summary>
		/// Lands at once on the pose the enabled nodes give, the velocity node passing it through,
		/// then resets every node there with no velocity left.
		/// </summary>
		public void UpdatePositionImmediate(){
			if(_proxyTransform == null) return;
			_proxyTransform.position = camPosition;
			_proxyTransform.rotation = camRotation;
			for(int i=0; i<_nodes.Count; i++){
				if(_nodes[i].enabled && !(_nodes[i] is CameraNodeVelocity) && (Application.isPlaying || _nodes[i].simulateInEditor)) _nodes[i].UpdatePositionTransform(_proxyTransform, 0f);
			}
			// The velocity is cleared before ResetTo, so anything that reads the rig's velocity
			// during the reset sees zero.
			velocity = Vector3.zero;
			ResetTo(_proxyTransform.position, _proxyTransform.rotation);
		}
	}
}
