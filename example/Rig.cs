// The host's part: the player's rig that every scene shares.
using UnityEngine;
using UnityEngine.UI;

/// <summary>The rig: a head camera tagged MainCamera, two hands with HVRHandInput and VRRigIdentify,
/// a ray on the right hand with a VRDefaultCursor, and the VRInputModule that drives the rays.</summary>
public class Rig
{
    public GameObject root, head, rightHand, leftHand, cursor;

    public static Rig Build(Vector3 position)
    {
        var rig = new Rig();
        rig.root = Scenes.Make("Rig", null, position);
        rig.head = Scenes.Make("Head", rig.root.transform, new Vector3(0, 1.6f, 0), typeof(Camera), typeof(AudioListener));
        rig.head.tag = "MainCamera";
        rig.rightHand = Hand("RightHand", rig.root.transform, new Vector3(0.2f, 1.3f, 0.2f), VRRigIdentify.Tag.RightHand);
        rig.leftHand = Hand("LeftHand", rig.root.transform, new Vector3(-0.2f, 1.3f, 0.2f), VRRigIdentify.Tag.LeftHand);

        rig.cursor = Scenes.Make("Cursor", rig.root.transform);
        var cursor = rig.cursor.AddComponent<VRDefaultCursor>();
        var line = rig.cursor.AddComponent<LineRenderer>();
        line.positionCount = 2;
        line.SetPosition(1, new Vector3(0, 0, 10));
        line.useWorldSpace = false;
        line.sharedMaterial = new Material();
        line.sharedMaterial.SetColor("_Color", Color.white);
        cursor.rayRenderer = line;
        var icon = Scenes.Make("Icon", rig.cursor.transform);
        cursor.icon = icon.AddComponent<Image>();
        cursor.iconTransform = icon.transform;
        icon.transform.localScale = Vector3.one * 0.05f;

        rig.rightHand.AddComponent<VRRayController>().cursor = cursor;
        Scenes.Make("InputModule", null, Vector3.zero, typeof(VRInputModule));
        return rig;
    }

    static GameObject Hand(string name, Transform parent, Vector3 position, VRRigIdentify.Tag tag)
    {
        var hand = Scenes.Make(name, parent, position);
        hand.AddComponent<VRRigIdentify>().rigTag = tag;
        hand.AddComponent<HVRHandInput>();
        return hand;
    }
}
