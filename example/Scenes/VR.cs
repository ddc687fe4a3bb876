// The host's part: the `VR` scene, the shared rig and one world button.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the VR scene: the rig with a mouse-driven ray on the head, a world button that counts
/// clicks, and an Away object to aim at. It reports each hand's buttons and axis, the cursor and
/// the head.
/// </summary>
public class VRScene : SceneDef
{
    public Rig rig;
    public int clicks;

    public override void Build(string name)
    {
        // Reset on each build, so a rebuilt scene counts from 0.
        clicks = 0;
        rig = Rig.Build(Vector3.zero);
        rig.head.AddComponent<FlyFighting.MouseCamera>();
        // The head's own ray: the mouse turns it, its left button is the action key.
        rig.head.AddComponent<MouseVRRayInput>();
        rig.head.AddComponent<VRRayController>();
        // The left pad's axis acts as direction keys; the script drives it through "touch ... 2".
        rig.leftHand.GetComponent<VRHandInput>().mapAxisToDirectionKeys = true;
        var button = Scenes.Make("WorldButton", null, new Vector3(0, 1.3f, 3));
        button.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
        button.AddComponent<Button>().onClick.AddListener(() =>
        {
            clicks++;
            Debug.Log("clicked");
        });
        // Away sits behind the origin at z -3, so aiming there takes the hand's ray off the
        // button.
        Scenes.Make("Away", null, new Vector3(0, 1.3f, -3));
    }

    /// <summary>The buttons that the hand answers down, held and up in this frame.</summary>
    static string Buttons(VRHandInput hand)
    {
        // Skips the first value of the Button enum.
        var all = ((VRHandInput.Button[])Enum.GetValues(typeof(VRHandInput.Button))).Skip(1);
        // Lists the buttons for which the given query returns true, as "[A B]".
        Func<Func<VRHandInput.Button, bool>, string> answered = state => "[" + string.Join(" ", all.Where(state)) + "]";
        return string.Format("down {0} held {1} up {2}", answered(hand.GetKeyDown), answered(hand.GetKeyPress), answered(hand.GetKeyUp));
    }

    public override string Status()
    {
        var cursor = rig.cursor.GetComponent<VRDefaultCursor>();
        // Requires the cursor's rayRenderer to be a LineRenderer; position 1 is the ray's end.
        var line = (LineRenderer)cursor.rayRenderer;
        return string.Format("scene VR | right {0} axis {1} | left {2} axis {3} | icon at {4} colour {5} | line end {6} | clicks {7} | head {8}",
            Buttons(VRHandInput.rightHand), VRHandInput.rightHand.axis, Buttons(VRHandInput.leftHand), VRHandInput.leftHand.axis,
            cursor.iconTransform.position, cursor.icon.canvasRenderer.GetColor(), line.GetPosition(1), clicks, rig.head.transform.localEulerAngles);
    }

    public override string Script
    {
        get
        {
            return @"# Keys: E is the action, pressed, held and released one frame each; W+A the axis
wait 0.5
press E
wait 0.017
wait 0.3
release E
wait 0.017
wait 0.3
press W
press A
wait 0.1
release W
release A
# The mouse ray on the head: Mouse0 clicks the button it looks at, and nothing once the mouse turns it away
press Mouse0
wait 0.2
release Mouse0
axis Mouse X 1
wait 0.5
axis Mouse X 0
press Mouse0
wait 0.2
release Mouse0
axis Mouse X -1
wait 0.5
axis Mouse X 0
# The right controller: its trigger clicks through the hand's ray; the pad's direction picks Down
aim RightHand Away
wait 0.3
aim RightHand WorldButton
hvr Trigger down
wait 0.3
hvr Trigger up
wait 0.3
touch 0 -1
hvr TouchpadTouch down
wait 0.017
hvr TouchpadTouch up
wait 0.017
# The left controller (index 2): its trigger, and its pad mapped to direction keys
hvr Trigger down 2
wait 0.017
hvr Trigger up 2
wait 0.017
touch 0 1 2
wait 0.017
wait 0.017
touch 0 0 2
wait 0.017
wait 0.017";
        }
    }
}
