/*
 * Computes the four corners of a perspective camera's near clip plane as if the camera stood at
 * pos, keeping its real orientation, field of view and aspect.
 */
using UnityEngine;

public static class TP_Helper
{
	public struct ClipPlanePoints
	{
		public Vector3 upperLeft;
		public Vector3 upperRight;
		public Vector3 lowerLeft;
		public Vector3 lowerRight;
	}

	//the corners of the camera's near clip plane if the camera stood at pos
	public static ClipPlanePoints ClipPlaneAtNear(Camera cam, Vector3 pos)
	{
		ClipPlanePoints clipPlanePoints = new ClipPlanePoints();

		Transform transform = cam.transform;
		float halfFOV = (cam.fieldOfView / 2.0f) * Mathf.Deg2Rad;
		float distance = cam.nearClipPlane;
		// Half-height of the plane is the near distance times the tangent of half the vertical
		// field of view: near 0.3 and FOV 60 give 0.3 × tan 30° ≈ 0.173, and aspect 16/9 then
		// makes the half-width ≈ 0.308.
		float height = distance * Mathf.Tan(halfFOV);
		float width = height * cam.aspect;

		Vector3 center = pos + transform.forward * distance;

		clipPlanePoints.upperLeft = center - transform.right * width + transform.up * height;
		clipPlanePoints.upperRight = center + transform.right * width + transform.up * height;
		clipPlanePoints.lowerLeft = center - transform.right * width - transform.up * height;
		clipPlanePoints.lowerRight = center + transform.right * width - transform.up * height;

		return clipPlanePoints;
	}
}
