/*
 * Abstract base for cursors that are given a ray controller, or a start point, destination and
 * surface normal.
 */
using UnityEngine;

public abstract class VRCursor : MonoBehaviour
{	
    public abstract void SetCursorRay(VRRayController ray);
	public abstract void SetCursorStartDest(Vector3 start, Vector3 dest, Vector3 normal);
}
