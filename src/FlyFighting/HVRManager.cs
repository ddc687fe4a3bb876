/*
 * At start, finds the HVR render rig among this object's children. If an editor camera is
 * assigned, it is parented to the rig's "Camera Center" at zero local pose, with its Camera and
 * AudioListener disabled, so it follows the rig without rendering.
 */
using HVRCORE;
using UnityEngine;

namespace FlyFighting
{
	public class HVRManager : MonoBehaviour
	{
		public GameObject editorCamera = null;
		HVRRenderMgrCore mHVRRenderMgrCore = null;
		void Start()
		{
			mHVRRenderMgrCore = GetComponentInChildren<HVRRenderMgrCore>();
			if (!mHVRRenderMgrCore)
				Debug.LogError("No HVRRenderMgrCore founded");

			if (editorCamera)
			{
				mHVRRenderMgrCore.transform.Find("Camera Center").transform.tag = "MainCamera";
				editorCamera.transform.SetParent(mHVRRenderMgrCore.transform.Find("Camera Center").transform);
				editorCamera.transform.localPosition = Vector3.zero;
				editorCamera.transform.localRotation = Quaternion.identity;
				AudioListener a= editorCamera.GetComponentInChildren<AudioListener>();
				if(a)
					a.enabled=false;
				Camera c=editorCamera.GetComponentInChildren<Camera>();
				if(c)
				{
					// Untagging stops this camera competing with the rig's center for the
					// MainCamera tag.
					if(c.tag=="MainCamera")
					{
						c.tag="Untagged";
					}
					c.enabled=false;
				}
			}

		}

		// Update is called once per frame
		void Update()
		{

		}
	}
}
