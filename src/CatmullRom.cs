/*
 * Evaluates uniform Catmull-Rom spline segments and samples them into point lists. PointOnCurve
 * gives the point between p1 and p2 for t from 0 to 1, and CurveLength estimates a segment's
 * length by summing chords between samples. PointsToVectorArray chains segments through a
 * control-point list and repeats the end points as the outer tangent controls.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

	public class CatmullRom {
		public static Vector3 PointOnCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
		    var position = new Vector3();
		 
		    float t2 = t * t;
		    float t3 = t2 * t;
		
		    // At t=0 this reduces to p1 and at t=1 to p2, so p0 and p3 only shape the tangents at
		    // the ends.
		    position = 0.5f *((2.0f * p1) +
		    (-p0 + p2) * t +
		    (2.0f * p0 - 5.0f * p1 + 4 * p2 - p3) * t2 +
		    (-p0 + 3.0f * p1 - 3.0f * p2 + p3) * t3);
		 
		    return position;
		}

		public static float CurveLength(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int subdivisions = 20)
		{
		    float dist = 0f;
		    var prev = Vector3.zero;
		    var next = PointOnCurve(p0, p1, p2, p3, 0.0f);
		 
		    //Walk the path
		    for (int i = 0; i < subdivisions; i++)
		    {
		        prev = next;
		        // With the default 20 subdivisions, samples fall at t=0.05, 0.10, up to 1.0.
		        // Chords are never longer than the arc, so the sum can only equal or underestimate
		        // the true length.
		        next = PointOnCurve(p0, p1, p2, p3, (1.0f/subdivisions * (i + 1)));
		        dist += Vector3.Distance(prev, next);
		    }
		    return dist;
		}

		public static List<Vector3> CurveToVectorArray(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int segments = 20, bool includeFinalPoint = true)
		{
			var vectors = new List<Vector3>(includeFinalPoint ? segments + 1 : segments);

			for(int i = 0;i < segments;i++){
				// Samples are taken at t=i/segments, so t=1 is never evaluated; the optional final
				// point is p2 appended exactly.
				vectors.Add(PointOnCurve(p0, p1, p2, p3, 1.0f/(float)segments * i));
			}

			if(includeFinalPoint){
				vectors.Add(p2);
			}

			return vectors;
		}

		public static List<Vector3> PointsToVectorArray(List<Vector3> controlPoints, int subdivisionsPerSegment = 20){
			List<Vector3> verts = new List<Vector3>((subdivisionsPerSegment + 1) * Mathf.Max(0, controlPoints.Count - 1));

			if(controlPoints.Count <= 0)
				return verts;
			
			for(int i = 0;i < (controlPoints.Count - 1);i++){
				// For the first segment p0 clamps to controlPoints[0], and for the last segment p3
				// clamps to the final point. For example, 3 points at 20 subdivisions give 20+20+1
				// = 41 vertices, and a single point returns just that point.
				Vector3 p0 = controlPoints[Mathf.Max(0, i - 1)];
				Vector3 p1 = controlPoints[i];
				Vector3 p2 = controlPoints[i+1];
				Vector3 p3 = controlPoints[Mathf.Min(controlPoints.Count - 1, i + 2)];

				verts.AddRange(CurveToVectorArray(p0, p1, p2, p3, subdivisionsPerSegment, false));
			}

			verts.Add(controlPoints[controlPoints.Count - 1]);

			return verts;
		}
		

	}
