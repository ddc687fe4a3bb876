// The host's part: the `Dentist` scene, a gaze ahead of the rig's head and one gaze button.
using AntiSmoke;
using Dentist;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A trigger box carried 2.5 m ahead of the head meets the button's box when the head faces it;
/// each click is counted for Status.
/// </summary>
public class DentistScene : SceneDef
{
    public Rig rig;
    public UIButton button;
    public int clicks;

    public override void Build(string name)
    {
        // The count is reset on each build, so reloading the scene starts from zero.
        clicks = 0;
        rig = Rig.Build(Vector3.zero);
        // The button is at a distance of √(1.5² + 0² + 2²) = 2.5 m from the head at (0, 1.6, 0),
        // so aiming the head at it puts the gaze box at its centre.
        var gaze = Scenes.Make("Gaze", rig.head.transform, new Vector3(0, 0, 2.5f), typeof(UIInteraction), typeof(BoxCollider));
        gaze.GetComponent<BoxCollider>().isTrigger = true;
        gaze.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;

        var go = Scenes.Make("GazeButton", null, new Vector3(1.5f, 1.6f, 2), typeof(BoxCollider), typeof(Button), typeof(UIButton));
        go.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.3f, 0.05f);
        button = go.GetComponent<UIButton>();
        button.GazingImage = Scenes.Make("Gazing", go.transform, Vector3.zero, typeof(Image)).GetComponent<Image>();
        go.GetComponent<Button>().onClick.AddListener(() =>
        {
            clicks++;
            Debug.Log("gaze button clicked");
        });
    }

    public override string Status()
    {
        // The fill is printed to two decimals; it shows how far the gaze has progressed toward a
        // click.
        return string.Format("scene Dentist | fill {0:0.00} | clicks {1}", button.GazingImage.fillAmount, clicks);
    }

    public override string Script
    {
        get
        {
            // The first gaze is held for 2.1 s until the click, the second only 0.4 s.
            return @"# Gaze at the button until it clicks, look away; then a gaze cut short
wait 0.2
aim Head GazeButton
wait 0.5
wait 0.6
wait 1
turn Head 0 0 0
wait 0.2
aim Head GazeButton
wait 0.4
turn Head 0 0 0
wait 0.2";
        }
    }
}
