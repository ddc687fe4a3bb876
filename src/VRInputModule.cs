using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives every registered ray each frame: casts it along its forward, hands its cursor the ray and
/// the hit, and clicks the button it points at when its action key goes down.
/// </summary>
public class VRInputModule : MonoBehaviour
{
    public static List<VRRayController> rays = new List<VRRayController>();

    public static void RigisterRay(VRRayController ray)
    {
        rays.Add(ray);
    }

    public static void UnrigisterRay(VRRayController ray)
    {
        rays.Remove(ray);
    }

    void Update()
    {
        foreach (var ray in rays.ToArray())
        {
            if (!ray.isActiveAndEnabled)
                continue;
            RaycastHit hit;
            var start = ray.transform.position;
            bool hasHit = Physics.Raycast(start, ray.transform.forward, out hit);
            if (ray.cursor)
            {
                ray.cursor.SetCursorRay(ray);
                if (hasHit)
                    ray.cursor.SetCursorStartDest(start, hit.point, hit.normal);
            }
            if (hasHit && ray.input && ray.input.isActionKeyDown)
            {
                var button = hit.transform.GetComponentInParent<Button>();
                if (button)
                    button.onClick.Invoke();
            }
        }
    }
}
