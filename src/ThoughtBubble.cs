/*
 * A bubble that destroys itself after ten seconds and records each spawn in a shared time, so
 * callers can ask whether one appeared within the last second. LateUpdate keeps it on its pivot,
 * mirrored unless flip is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThoughtBubble : MonoBehaviour {
    static float _lastSpawnTime = 0;
    void Awake()
    {
        _lastSpawnTime = Time.time;
        Destroy(gameObject, 10f);
    }

    public static bool wasSpawnedRecently { get { return Time.time - _lastSpawnTime <= 1; } }
    public Transform pivotPoint;
    public bool flip;

    public Image bubbleImage1;
    public Image bubbleImage2;
    public Image bubbleImage3;
    public Image characterImage;

    void LateUpdate() {
        if (pivotPoint != null) {
            var sign = flip ? 1f : -1f;
            transform.position = pivotPoint.position+ -Vector3.forward*8f;
            // Scale follows the camera's orthographic size; for example, size 5 gives 0.004.
            transform.localScale = new Vector3(sign, 1f, 1f) * Camera.main.orthographicSize * 0.0008f;
        }
    }

    public void SetColor(Color col) {
        bubbleImage1.color = col;
        bubbleImage2.color = col;
        bubbleImage3.color = col;
    }
    public void SetImage(Sprite sprite) {
        characterImage.sprite = sprite;
    }
}
