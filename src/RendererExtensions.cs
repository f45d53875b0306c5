/*
 * Tests whether a renderer's bounding box overlaps a camera's view frustum.
 */
using UnityEngine;

public static class RendererExtensions
{
	public static bool IsVisibleCamera (this Renderer renderer, Camera camera)
	{
		var planes = GeometryUtility.CalculateFrustumPlanes (camera);
		return GeometryUtility.TestPlanesAABB (planes, renderer.bounds);
	}
}
