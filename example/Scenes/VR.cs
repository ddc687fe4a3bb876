// The host's part: the `VR` scene, the shared rig and one world button.
using UnityEngine;
using UnityEngine.UI;

public class VRScene : SceneDef
{
    public Rig rig;
    public int clicks;

    public override void Build(string name)
    {
        clicks = 0;
        rig = Rig.Build(Vector3.zero);
        var button = Scenes.Make("WorldButton", null, new Vector3(0, 1.3f, 3));
        button.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
        button.AddComponent<Button>().onClick.AddListener(() =>
        {
            clicks++;
            Debug.Log("clicked");
        });
        Scenes.Make("Away", null, new Vector3(0, 1.3f, -3));
    }

    public override string Status()
    {
        var cursor = rig.cursor.GetComponent<VRDefaultCursor>();
        var line = (LineRenderer)cursor.rayRenderer;
        return string.Format("scene VR | action {0} | axis {1} | icon at {2} colour {3} | line end {4} | clicks {5}",
            VRHandInput.IsKeyPressed(VRHandInput.Button.Action), VRHandInput.rightHand.axis, cursor.iconTransform.position,
            cursor.icon.canvasRenderer.GetColor(), line.GetPosition(1), clicks);
    }

    public override string Script
    {
        get
        {
            return @"wait 0.5
press E
wait 0.3
release E
wait 0.3
press W
press A
wait 0.1
release W
release A
aim RightHand Away
wait 0.3
aim RightHand WorldButton
hvr Trigger down
wait 0.3
hvr Trigger up
wait 0.3";
        }
    }
}
