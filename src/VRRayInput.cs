/*
 * Abstract ray input exposing action key phases, a scroll delta and VR device state. available
 * also requires the component to be alive, active and enabled.
 */
using UnityEngine;

public abstract class VRRayInput : MonoBehaviour
{
	public abstract bool isActionKeyDown
	{
		get;
	}

	public abstract bool isActionKeyPress
	{
		get;
	}

	public abstract bool isActionKeyUp
	{
		get;
	}

	public abstract Vector2 getScrollDelta
	{
		get;
	}

	public abstract bool isVRDeviceActive
	{
		get;
	}

	public virtual bool available
	{
		get
		{
			return this && isActiveAndEnabled && isVRDeviceActive;
		}
	}
}
