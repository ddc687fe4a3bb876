using UnityEngine;

/// <summary>
/// Marks a hand of the rig; the hand inputs read which hand they belong to from it.
/// </summary>
public class VRRigIdentify : MonoBehaviour
{
    public enum Tag
    {
        RightHand,
        LeftHand,
    }

    public Tag rigTag;
}
