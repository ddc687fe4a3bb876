/*
 * Makes both HVR eye cameras clear to the solid backgourndColor set in the inspector, so the left
 * and right views share one flat background.
 */
namespace AntiSmoke
{
	using UnityEngine;
	using HVRCORE;
	public class SetCameraBackground : MonoBehaviour {
		public Color backgourndColor;

		private void Start()
		{
			HVRLayoutCore.m_LeftCamObj.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
			HVRLayoutCore.m_LeftCamObj.GetComponent<Camera>().backgroundColor =  backgourndColor;  

			HVRLayoutCore.m_RightCamObj.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
			HVRLayoutCore.m_RightCamObj.GetComponent<Camera>().backgroundColor =  backgourndColor;  
		}
	}
}
