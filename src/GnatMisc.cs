using UnityEngine;

public static class GnatMisc
{
	/// <summary>
	/// 1 when targetDir lies to the right of forward around up, -1 to the left, 0 straight ahead
	/// or behind.
	/// </summary>
	public static float AngleDir(Vector3 forward, Vector3 targetDir, Vector3 up)
	{
		float dir = Vector3.Dot(Vector3.Cross(forward, targetDir), up);
		if (dir > 0f)
			return 1f;
		if (dir < 0f)
			return -1f;
		return 0f;
	}
}
