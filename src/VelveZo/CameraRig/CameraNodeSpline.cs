/*
 * Places the given transform on the spline at the grid point that the mapper gives for the
 * target's position. Without a target or a mapper it does nothing.
 */
using UnityEngine;

namespace VelveZo.CameraRig{
	public class CameraNodeSpline : CameraNode{
		public Splines.SplineMapper splineMapper;
		
		protected override void UpdatePosition(Transform inputTransform, float delta){
			if(target != null && splineMapper != null){
				Vector2 mapPos = splineMapper.GetPositionOnGrid(target.position);
				Vector3 pos = splineMapper.targetSpline.Sample(mapPos);
				inputTransform.position = pos;
			}
		}
	}
}
