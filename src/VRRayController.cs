/*
 * Ties a ray's input component and cursor together, and registers the ray with VRInputModule while
 * the component exists.
 */
using UnityEngine;

[RequireComponent(typeof(VRRayInput))]
public class VRRayController : MonoBehaviour
{
	public int inputId = -1;

	VRRayInput _input;

	public VRRayInput input
    {
        get
        {
			// Looked up once on this object, where RequireComponent keeps one.
			if (!_input)
			{
				_input = GetComponent<VRRayInput>();
			}

            return _input;
        }
    }
	
	[SerializeField]
	VRCursor _cursor;
	public VRCursor cursor
	{
		get
		{
			return _cursor;
		}
		set
		{
			_cursor = value;
		}
	}

	void Awake()
    {
		VRInputModule.RigisterRay(this);
	}
	
	void OnDestroy()
	{
		VRInputModule.UnrigisterRay(this);
	}
}
