/*
 * Keeps two lists of local-space breakpoints sized to a spline's grid and turns a world position
 * into fractional grid coordinates. MapToSpline must run first, so that the U list has one entry
 * per spline row and the V list has one entry per node of the first row. GetPositionOnGrid then
 * reads both lists.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Splines
{
	public class SplineMapper : MonoBehaviour
	{
		public Spline targetSpline;

		public List<float> uMapped = new List<float>();
		public List<float> vMapped = new List<float>();

		public void MapToSpline()
		{
			// New U entries continue 3 units past the last one, or start at 0. Three rows from an
			// empty list give 0, 3, 6, and [0, 5] with four rows becomes 0, 5, 8, 11. Extra
			// entries are cut from the end, and existing values are kept.
			while (uMapped.Count < targetSpline._rows.Count)
			{
				float uVal = 0f;
				if (uMapped.Count > 0)
					uVal = uMapped [uMapped.Count - 1] + 3f;

				uMapped.Add (uVal);
			}

			while (uMapped.Count > targetSpline._rows.Count)
				uMapped.RemoveAt (uMapped.Count - 1);

			// With no rows, the V list is left as it is.
			if (targetSpline._rows.Count > 0)
			{
				while (vMapped.Count < targetSpline._rows[0].nodeCount)
				{
					float vVal = 0f;
					if (vMapped.Count > 0)
						vVal = vMapped [vMapped.Count - 1] + 3f;

					vMapped.Add (vVal);
				}

				while (vMapped.Count > targetSpline._rows[0].nodeCount)
					vMapped.RemoveAt (vMapped.Count - 1);
			}
		}

		/// <summary>
		/// Both lists need at least one entry. Local x drives U and local z drives V, and each
		/// result stays between 0 and that list's count minus one.
		/// </summary>
		public Vector2 GetPositionOnGrid(Vector3 playerPos)
		{
			float startU = uMapped[0];
			float endU = uMapped[uMapped.Count - 1];
			float startV = vMapped[0];
			float endV = vMapped[vMapped.Count - 1];

			int UStart = 0;
			int VStart = 0;

			Vector3 localPlayer = transform.InverseTransformPoint(playerPos);

			// Stops at the first pair whose start lies above x, at the first pair whose end
			// reaches x, or at the last pair. With U values 0, 3, 6 and x = 4 it stops on 3–6,
			// giving 1 + InverseLerp(3, 6, 4) = 1.33. InverseLerp clamps, so x = 10 gives 2 and x
			// = -2 gives 0.
			for(UStart = 0; UStart < uMapped.Count - 1; UStart++)
			{
				startU = uMapped[UStart];
				endU = uMapped[UStart + 1];

				if(localPlayer.x < startU)
				{
					break;
				}

				if(localPlayer.x <= endU || UStart == uMapped.Count - 2)
				{
					break;
				}
			}

			for(VStart = 0; VStart < vMapped.Count - 1; VStart++)
			{
				startV = vMapped[VStart];
				endV = vMapped[VStart + 1];

				if(localPlayer.z < startV)
				{
					break;
				}

				if(localPlayer.z <= endV || VStart == vMapped.Count - 2)
				{
					break;
				}
			}

			// With a single entry, start and end are equal and InverseLerp returns 0.
			float localU = Mathf.InverseLerp(startU, endU, localPlayer.x);
			float localV = Mathf.InverseLerp(startV, endV, localPlayer.z);

			return new Vector2(UStart + localU, VStart + localV);
		}
	}
}
