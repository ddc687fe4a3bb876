/*
 * On Start, finds the HVR render manager among this object's children. When editorCamera is set,
 * it tags the manager's Camera Center child as MainCamera and parents editorCamera there at zero
 * offset, with its AudioListener and Camera switched off.
 */
using HVRCORE;
using UnityEngine;

namespace AntiSmoke
{
    public class HVRManager : MonoBehaviour
    {
        public GameObject editorCamera;

        HVRRenderMgrCore mHVRRenderMgrCore;

        // Start is called before the first frame update
        void Start()
        {
            mHVRRenderMgrCore = GetComponentInChildren<HVRRenderMgrCore>();
            if (!mHVRRenderMgrCore)
            {
                Debug.LogError("No HVRRenderMgrCore founded");
            }
            if (editorCamera)
            {
                // Camera.main lookups, such as the one in CameraController's Start, resolve by
                // this tag.
                mHVRRenderMgrCore.transform.Find("Camera Center").transform.tag = "MainCamera";
                editorCamera.transform.SetParent(mHVRRenderMgrCore.transform.Find("Camera Center").transform);
                editorCamera.transform.localPosition = Vector3.zero;
                editorCamera.transform.localRotation = Quaternion.identity;
                AudioListener audioListener = editorCamera.GetComponentInChildren<AudioListener>();
                if (audioListener)
                {
                    audioListener.enabled = false;
                }
                Camera camera = editorCamera.GetComponentInChildren<Camera>();
                if (camera)
                {
                    // Clearing the tag leaves Camera Center, rather than the disabled editor
                    // camera, as the MainCamera-tagged object.
                    if (camera.tag == "MainCamera")
                    {
                        camera.tag = "Untagged";
                    }

                    camera.enabled = false;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
