/*
 * Each frame places _leakObject at a fixed distance from the main camera. Its direction shifts as
 * this object moves relative to the camera, and it is turned to face the camera.
 */
using UnityEngine;

public class LightLeak : MonoBehaviour {
    public Renderer _leakObject;

    public Vector3 leakDir = Vector3.right;

    public float leakSize = 1f;

    void Update() {
        SetLeak();
    }

    void SetLeak() {
        Vector3 objectVec = Quaternion.LookRotation(leakDir) * Camera.main.transform.forward;

        Vector3 currentVec = transform.position - Camera.main.transform.position;

        Quaternion rot = Quaternion.FromToRotation(objectVec, currentVec);

        Vector3 toObj = rot * Camera.main.transform.forward;

        // The distance is four times the camera's orthographic size; for example, size 5 puts it
        // 20 units out.
        _leakObject.transform.position = Camera.main.transform.position + toObj.normalized * Camera.main.orthographicSize * 4f;
        _leakObject.transform.rotation = Quaternion.LookRotation(-Camera.main.transform.forward);
    }
}
