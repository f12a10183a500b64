using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The closed path that traffic follows; indices wrap around the point list.
/// </summary>
public class SplineManager : SingletonBehaviour<SplineManager>
{
	public List<Vector3> splinePoints = new List<Vector3>();

	public int NearestPointIdx(Vector3 position)
	{
		int nearest = 0;
		for (int i = 1; i < splinePoints.Count; i++)
		{
			if (Vector3.Distance(splinePoints[i], position) < Vector3.Distance(splinePoints[nearest], position))
				nearest = i;
		}
		return nearest;
	}

	/// <summary>
	/// The point after index i; the last point is followed by the first.
	/// </summary>
	public Vector3 GetNextPoint(int i)
	{
		return splinePoints[(i + 1) % splinePoints.Count];
	}
}
