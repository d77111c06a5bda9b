/*
 * Draws arrows with the Gizmos API: a shaft line, plus two head lines angled back from the tip in
 * the plane perpendicular to a normal.
 */
using UnityEngine;

public static class GizmoUtil
{
    public static void DrawArrow(Vector3 from, Vector3 to, float arrowheadSize = 1)
    {
        //Use the visualiser's Z as the normal
        DrawArrow(from, to, Vector3.back, arrowheadSize);
    }

	public static void DrawArrow(Vector3 from, Vector3 to, Vector3 normal, float arrowheadSize = 1){	
		Vector3 incomeVect = to - from;
		// For example, an arrow from the origin to (1,0,0) with normal (0,0,-1) and size 1 gives a
		// perpendicular of (0,1,0), so the head lines end at (0,1,0) and (0,-1,0).
		Vector3 perpVect = (Vector3.Cross(incomeVect, normal).normalized) * arrowheadSize;

		Gizmos.DrawLine(from, to);									
		Gizmos.DrawLine(to, to - ((incomeVect.normalized) * arrowheadSize) + perpVect);
		Gizmos.DrawLine(to, to - ((incomeVect.normalized) * arrowheadSize) - perpVect);
	}
}
