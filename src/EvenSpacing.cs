/*
 * On every frame, in edit mode too, places the direct children in order at multiples of Offset:
 * the first at zero, the second at Offset, the third at twice Offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EvenSpacing : MonoBehaviour
{
    void LateUpdate()
    {
        UnityEngine.Vector3 offset = UnityEngine.Vector3.zero;
        foreach (UnityEngine.Transform c in transform)
        {
            c.localPosition = offset;
            offset += Offset;
        }
    }

    public UnityEngine.Vector3 Offset;
}
